// Stand-in for the namespaces that src imports but takes nothing from (Google Play Games, Google
// Mobile Ads, Facebook, MGS, Leguar TotalJSON, and a code-generation namespace): empty, so that the
// using lines resolve.
namespace GooglePlayGames.BasicApi { }
namespace GoogleMobileAds.Api { }
namespace Facebook.Unity { }
namespace MGS { }
namespace Leguar.TotalJSON { }
namespace Com.Garlarix.Autogeneration { }
