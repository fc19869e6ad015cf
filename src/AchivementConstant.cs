/// <summary>
/// Holds 37 string constants named after achievements. Their values are opaque identifiers that
/// share one prefix and differ only in the last two characters, and no two are equal. Being const,
/// each value is compiled into every caller, so a changed value reaches a caller only after that
/// caller is rebuilt.
/// </summary>
public static class AchivementConstant 
{
	/// <summary>
	/// The entries follow no order, either by value or by name, so find a constant by its name
	/// rather than by its position in this list.
	/// </summary>
	public const string achievement_garlic_oh_no = "CgkI1bTk58QFEAIQGg";
	public const string achievement_puzzle_1 = "CgkI1bTk58QFEAIQCA";
	public const string achievement_batsnail__robin = "CgkI1bTk58QFEAIQGA";
	/// <summary>
	/// The star-count constants (50 through 350) are scattered through the list, not kept in
	/// numeric order; check the whole list before adding a count.
	/// </summary>
	public const string achievement_250_stars_my_precious = "CgkI1bTk58QFEAIQDw";
	public const string achievement_fantasy_story = "CgkI1bTk58QFEAIQAw";
	public const string achievement_trap_in_bushes = "CgkI1bTk58QFEAIQEA";
	public const string achievement_island_with_stars = "CgkI1bTk58QFEAIQBw";
	public const string achievement_trap_for_skeletons = "CgkI1bTk58QFEAIQFg";
	public const string achievement_hockey_star = "CgkI1bTk58QFEAIQIg";
	public const string achievement_new_ace_age = "CgkI1bTk58QFEAIQIw";
	public const string achievement_fast_and_nimble = "CgkI1bTk58QFEAIQJA";
	public const string achievement_first_50_stars = "CgkI1bTk58QFEAIQCw";
	public const string achievement_concert_of_my_dream = "CgkI1bTk58QFEAIQGQ";
	public const string achievement_where_can_i_store_200_stars = "CgkI1bTk58QFEAIQDg";
	public const string achievement_whose_is_this_claw = "CgkI1bTk58QFEAIQEQ";
	public const string achievement_puzzle_2 = "CgkI1bTk58QFEAIQCQ";
	public const string achievement_puzzle_3 = "CgkI1bTk58QFEAIQCg";
	public const string achievement_puzzle_4 = "CgkI1bTk58QFEAIQHg";
	public const string achievement_youre_on_fire = "CgkI1bTk58QFEAIQFQ";
	public const string achievement_300_stars_are_mine = "CgkI1bTk58QFEAIQHw";
	public const string achievement_ghost_buster = "CgkI1bTk58QFEAIQEw";
	public const string achievement_ice_cubes_breaker = "CgkI1bTk58QFEAIQIQ";
	public const string achievement_double_santa = "CgkI1bTk58QFEAIQJQ";
	public const string achievement_i_need_a_new_chest_for_350_stars = "CgkI1bTk58QFEAIQIA";
	public const string achievement_jumping_danger = "CgkI1bTk58QFEAIQFA";
	public const string achievement_theres_so_many_stars_in_the_forest = "CgkI1bTk58QFEAIQBQ";
	public const string achievement_meet_bob = "CgkI1bTk58QFEAIQAQ";
	public const string achievement_yo_ho_ho = "CgkI1bTk58QFEAIQFw";
	public const string achievement_this_castle_full_of_stars = "CgkI1bTk58QFEAIQBg";
	public const string achievement_100_stars__what_can_be_better = "CgkI1bTk58QFEAIQDA";
	public const string achievement_forest_story = "CgkI1bTk58QFEAIQAg";
	public const string achievement_im_faaaaaaaaaling = "CgkI1bTk58QFEAIQEg";
	public const string achievement_150_stars_and_want_more = "CgkI1bTk58QFEAIQDQ";
	public const string achievement_stars_under_snow = "CgkI1bTk58QFEAIQHQ";
	public const string achievement_island_story = "CgkI1bTk58QFEAIQBA";
	public const string achievement_winter_story = "CgkI1bTk58QFEAIQHA";
	public const string achievement_frogs_also_love_to_play_football = "CgkI1bTk58QFEAIQGw";
}
