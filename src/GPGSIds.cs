/// <summary>
/// Holds 37 string constants, each pairing a field name that begins with achievement_ with its own
/// distinct value, so other code can refer to these values by field name instead of repeating
/// literal strings. The class is static and has no methods or state, so callers need no instance
/// and no particular call order. Every value is fixed at compile time. Because the members are
/// const, C# copies each value into every place that uses it, so a changed value reaches only the
/// code rebuilt against this class.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Every value in the class differs from the others. Two fields sharing one string could not be
    /// told apart wherever that value is compared or passed on, so this holds for any field added
    /// later.
    /// </summary>
    public const string achievement_garlic_oh_no = "ACHIEVEMENT_ID_PLACEHOLDER_01";
    public const string achievement_puzzle_1 = "ACHIEVEMENT_ID_PLACEHOLDER_02";
    public const string achievement_batsnail__robin = "ACHIEVEMENT_ID_PLACEHOLDER_03";
    public const string achievement_250_stars_my_precious = "ACHIEVEMENT_ID_PLACEHOLDER_04";
    public const string achievement_fantasy_story = "ACHIEVEMENT_ID_PLACEHOLDER_05";
    public const string achievement_trap_in_bushes = "ACHIEVEMENT_ID_PLACEHOLDER_06";
    public const string achievement_island_with_stars = "ACHIEVEMENT_ID_PLACEHOLDER_07";
    public const string achievement_trap_for_skeletons = "ACHIEVEMENT_ID_PLACEHOLDER_08";
    public const string achievement_hockey_star = "ACHIEVEMENT_ID_PLACEHOLDER_09";
    public const string achievement_new_ace_age = "ACHIEVEMENT_ID_PLACEHOLDER_10";
    public const string achievement_fast_and_nimble = "ACHIEVEMENT_ID_PLACEHOLDER_11";
    public const string achievement_first_50_stars = "ACHIEVEMENT_ID_PLACEHOLDER_12";
    public const string achievement_concert_of_my_dream = "ACHIEVEMENT_ID_PLACEHOLDER_13";
    public const string achievement_where_can_i_store_200_stars = "ACHIEVEMENT_ID_PLACEHOLDER_14";
    public const string achievement_whose_is_this_claw = "ACHIEVEMENT_ID_PLACEHOLDER_15";
    /// <summary>
    /// Declaration order has no effect on a const value. Having puzzle_2 to puzzle_4 apart from
    /// puzzle_1 therefore changes nothing for callers.
    /// </summary>
    public const string achievement_puzzle_2 = "ACHIEVEMENT_ID_PLACEHOLDER_16";
    public const string achievement_puzzle_3 = "ACHIEVEMENT_ID_PLACEHOLDER_17";
    public const string achievement_puzzle_4 = "ACHIEVEMENT_ID_PLACEHOLDER_18";
    public const string achievement_youre_on_fire = "ACHIEVEMENT_ID_PLACEHOLDER_19";
    public const string achievement_300_stars_are_mine = "ACHIEVEMENT_ID_PLACEHOLDER_20";
    public const string achievement_ghost_buster = "ACHIEVEMENT_ID_PLACEHOLDER_21";
    public const string achievement_ice_cubes_breaker = "ACHIEVEMENT_ID_PLACEHOLDER_22";
    public const string achievement_double_santa = "ACHIEVEMENT_ID_PLACEHOLDER_23";
    public const string achievement_i_need_a_new_chest_for_350_stars = "ACHIEVEMENT_ID_PLACEHOLDER_24";
    public const string achievement_jumping_danger = "ACHIEVEMENT_ID_PLACEHOLDER_25";
    public const string achievement_theres_so_many_stars_in_the_forest = "ACHIEVEMENT_ID_PLACEHOLDER_26";
    public const string achievement_meet_bob = "ACHIEVEMENT_ID_PLACEHOLDER_27";
    public const string achievement_yo_ho_ho = "ACHIEVEMENT_ID_PLACEHOLDER_28";
    public const string achievement_this_castle_full_of_stars = "ACHIEVEMENT_ID_PLACEHOLDER_29";
    public const string achievement_100_stars__what_can_be_better = "ACHIEVEMENT_ID_PLACEHOLDER_30";
    public const string achievement_forest_story = "ACHIEVEMENT_ID_PLACEHOLDER_31";
    public const string achievement_im_faaaaaaaaaling = "ACHIEVEMENT_ID_PLACEHOLDER_32";
    public const string achievement_150_stars_and_want_more = "ACHIEVEMENT_ID_PLACEHOLDER_33";
    public const string achievement_stars_under_snow = "ACHIEVEMENT_ID_PLACEHOLDER_34";
    public const string achievement_island_story = "ACHIEVEMENT_ID_PLACEHOLDER_35";
    public const string achievement_winter_story = "ACHIEVEMENT_ID_PLACEHOLDER_36";
    /// <summary>
    /// A new field needs a name not yet used in the class, because duplicate member names fail to
    /// compile. Renaming an existing field likewise breaks every caller at compile time rather than
    /// at run time.
    /// </summary>
    public const string achievement_frogs_also_love_to_play_football = "ACHIEVEMENT_ID_PLACEHOLDER_37";
}
