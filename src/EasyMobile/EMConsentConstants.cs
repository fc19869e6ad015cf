namespace EasyMobile
{
    public enum EEACountries
    {
        /// <summary>
        /// None is the zero value and default, not a country. Values are positional, so inserting a
        /// member renumbers all later ones.
        /// </summary>
        None,
        AT, // Austria
        BE, // Belgium
        BG, // Bulgaria
        HR, // Croatia
        CY, // Cyprus
        CZ, // Czech Republic
        DK, // Denmark
        EE, // Estonia
        FI, // Finland 
        FR, // France
        DE, // Germany
        GR, // Greece
        HU, // Hungary
        IE, // Ireland
        IT, // Italy
        LV, // Latvia
        LT, // Lithuania
        LU, // Luxembourg
        MT, // Malta
        NL, // Netherlands
        PL, // Poland
        PT, // Portugal
        RO, // Romania
        SK, // Slovakia
        SI, // Slovenia
        ES, // Spain
        SE, // Sweden

        // UK participates in GDPR during the Brexit implementation period
        GB, // United Kingdom
        GF, // French Guaina
        PF, // French Polynesia
        TF, // French Southern Territories
        /// <summary>
        /// GR and EL both stand for Greece, and GB and UK both for the United Kingdom, as separate
        /// members.
        /// </summary>
        EL, // Greece
        UK, // United Kingdom

        IS, // Iceland
        LI, // Lichtenstein
        NO, // Norway

        /// <summary>
        /// From here the list goes beyond EEA membership, taking in Switzerland, Balkan states and
        /// Turkey.
        /// </summary>
        CH, // Switzerland
        AL, // Albania
        BA, // Bosnia and Herzegovina
        MK, // Macedonia
        XK, // Republic of Kosovo. Xk not official but may be reserved in future
        ME, // Montenegro
        RS, // Serbia
        TR  // Turkey
    }

    public enum ConsentStatus
    {
        // The users' consent status is unknown and they need to be asked for consent.
        Unknown,
        // The users grant consent for the app to show them personalized ads.
        Granted,
        // The users revoke consent for the app to show them personalized ads.
        Revoked
    }

    /// <summary>
    /// User EEA region validation methods.
    /// </summary>
    public enum EEARegionValidationMethods
    {
        GoogleService,
        Telephony,
        Timezone,
        Locale
    }

    public enum EEARegionStatus
    {
        // Not yet determined due to validation issues (no network connection, ...).
        Unknown,
        // User is located in EEA region, GDPR is applicable.
        InEEA,
        // User is located outside of EEA region, GDPR is inapplicable.
        NotInEEA
    }
}
