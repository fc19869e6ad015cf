using System;
using System.Collections.Generic;

/// <summary>
/// The cross-promotion settings as JSON (crosspromo.json): the promoted items and which item each
/// placement shows.
/// </summary>
[Serializable]
public class CrossPromoModel {
	public List<Promo> promo = new List<Promo>();
	public List<PromoSettings> promoSettings = new List<PromoSettings>();
}

/// <summary>
/// A promoted item: its image file name, downloaded from pathURL + name.
/// </summary>
[Serializable]
public class Promo {
	public string id;
	public string name;
	public string pathURL;
}

/// <summary>
/// Which promoted item (promo_id) a placement (type) shows.
/// </summary>
[Serializable]
public class PromoSettings {
	public string type;
	public string promo_id;
}
