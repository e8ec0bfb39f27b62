/// <summary>
/// 标准事件
/// </summary>
public static class FireBaseEventName {

	/// <summary>
	/// The value is the two-letter text "lf", unlike the Capitalized_words pattern of the other
	/// values; callers get exactly this string.
	/// </summary>
	public const string EVENT_LEVEL_FINISH_TEST = "lf";

	/// <summary>
	/// home
	/// </summary>
	public const string EVENT_HOME_START = "Home_start";
	/// <summary>
	/// Values follow a screen_area_target pattern: the first segment names the screen and later
	/// segments name the control that was used.
	/// </summary>
	public const string EVENT_HOME_COINS = "Home_head_coins";
	public const string EVENT_HOME_LIVE = "Home_head_live";
	public const string EVENT_HOME_SETTING = "Home_head_setting";
	/// <summary>
	/// setting
	/// </summary>
	public const string EVENT_SETTING_CLOSE = "Setting_close";
	/// <summary>
	/// Sound and music each get their own name; the string holds no on or off state of the toggle.
	/// </summary>
	public const string EVENT_SETTING_SOUND = "Setting_sound";
	public const string EVENT_SETTING_MUSIC = "Setting_music";
	public const string EVENT_SETTING_FEEDBACK = "Setting_feedback";
	public const string EVENT_SETTING_RATEUS = "Setting_rateus";
	public const string EVENT_SETTING_SHARE = "Setting_share";
	/// <summary>
	/// ext
	/// </summary>
	public const string EVENT_EXIT_NO = "Exit_no";
	/// <summary>
	/// Yes, no and close on the exit prompt are three distinct strings, so a dismiss is not counted
	/// as either answer.
	/// </summary>
	public const string EVENT_EXIT_YES = "Exit_yes";
	public const string EVENT_EXIT_CLOSE = "Exit_close";
	/// <summary>
	/// noLive && noLiveStatus
	/// </summary>
	public const string EVENT_LIVE_EMPTY_COST_1000 = "Live_empty_cost_1000";
	/// <summary>
	/// The 1000 in this value is fixed text; nothing in this class ties it to any amount elsewhere.
	/// </summary>
	public const string EVENT_LIVE_EMPTY_BTN_CLICK = "Live_empty_btn_click";
	public const string EVENT_LIVE_EMPTY_CLOSE = "Live_empty_close";
	public const string EVENT_LIVE_STATUS_CLOSE = "Live_status_close";
	/// <summary>
	/// store
	/// </summary>
	public const string EVENT_STORE_SUPERBUNDLE = "Store_superbundle";
	/// <summary>
	/// The figures in these store values (99, 499, 999, 1999, 200) are literal text, not derived
	/// from any price or quantity.
	/// </summary>
	public const string EVENT_STORE_99 = "Store_99";
	public const string EVENT_STORE_499 = "Store_499";
	public const string EVENT_STORE_999 = "Store_999";
	public const string EVENT_STORE_1999 = "Store_1999";
	public const string EVENT_STORE_200_BTN_CLICK = "Store_200_btn_click";
	public const string EVENT_STORE_CLOSE = "Store_close";
	/// <summary>
	/// list
	/// </summary>
	public const string EVENT_LIST_LEFT = "List_left";
	/// <summary>
	/// The constant names drop the "head" segment for back, coin and live while the values keep
	/// "List_head_", and the item-click constant emits "List_click"; match on the value, not the
	/// constant name.
	/// </summary>
	public const string EVENT_LIST_RIGHT = "List_right";
	public const string EVENT_LIST_BACK = "List_head_back";
	public const string EVENT_LIST_COIN = "List_head_coin";
	public const string EVENT_LIST_LIVE = "List_head_live";
	public const string EVENT_LIST_ITEM_CLICK = "List_click";
	/// <summary>
	/// chapterframe
	/// </summary>
	public const string EVENT_CHAPTER_CONTINE = "Chapter_contine";
	/// <summary>
	/// Because these are const, each value is copied into every referencing assembly at compile
	/// time; changing a value needs those assemblies rebuilt to take effect.
	/// </summary>
	public const string EVENT_CHAPTER_FINISH = "Chapter_finish";
	/// <summary>
	/// Pause
	/// </summary>
	public const string EVENT_PAUSE_LIST = "Pause_list";
	/// <summary>
	/// Pause sound and music mirror the settings names under a "Pause_" prefix, so the same toggle
	/// on the two screens yields different strings.
	/// </summary>
	public const string EVENT_PAUSE_HOME = "Pause_home";
	public const string EVENT_PAUSE_PLAY = "Pause_play";
	public const string EVENT_PAUSE_SOUND = "Pause_sound";
	public const string EVENT_PAUSE_MUSIC = "Pause_music";
	public const string EVENT_PAUSE_CLOSE = "Pause_close";
	/// <summary>
	/// rateus
	/// </summary>
	public const string EVENT_RATE_US_SUBMIT = "Rate_us_submit";
	/// <summary>
	/// Submit, no-thanks and close are separate strings, so a close is not counted as a refusal.
	/// </summary>
	public const string EVENT_RATE_US_NO_THXS = "Rate_us_no_thxs";
	public const string EVENT_RATE_US_CLOSE = "Rate_us_close";
	/// <summary>
	/// loselive
	/// </summary>
	public const string EVENT_LOSE_LIVE_QUIT = "Lose_live_quit";
	/// <summary>
	/// Quit, cancel and close are separate strings for the lose-live prompt.
	/// </summary>
	public const string EVENT_LOSE_LIVE_CANCEL = "Lose_live_cancel";
	public const string EVENT_LOSE_LIVE_CLOSE = "Lose_live_close";
	/// <summary>
	/// toploop
	/// </summary>
	public const string EVENT_PLAY_TAP_OK = "Play_tap_ok";
	public const string EVENT_PLAY_TAP_ERROR = "Play_tap_error";
	/// <summary>
	/// Fill and unfill are a pair for the same hint action, and free is a third case with its own
	/// string.
	/// </summary>
	public const string EVENT_PLAY_HINT_ADFILL = "Play_hint_adfill";
	public const string EVENT_PLAY_HINT_ADUNFILL = "Play_hint_adunfill";
	public const string EVENT_PLAY_HINT_FREE = "Play_hint_free";
	public const string EVENT_PLAY_ADTIME_SHOW = "Play_adtime_show";
	public const string EVENT_PLAY_ADTIME_BTN_CLICK = "Play_adtime_btn_click";
	public const string EVENT_PLAY_PAUSE = "Play_pause";
	/// <summary>
	/// These two values carry the "Finish_" prefix although they sit under the toploop heading;
	/// grouping by heading and grouping by prefix differ.
	/// </summary>
	public const string EVENT_FINISH_LIST_CLICK = "Finish_list_click";
	public const string EVENT_FINISH_NEXT_CLICK = "Finish_next_click";
	/// <summary>
	/// finish
	/// </summary>
	public const string EVENT_FINISH_HEAD_BACK = "Finish_head_back";
	/// <summary>
	/// Finish header events repeat the back, coin and live pattern of the list and time-up screens
	/// with a "Finish_head_" prefix.
	/// </summary>
	public const string EVENT_FINISH_HEAD_COIN = "Finish_head_coin";
	public const string EVENT_FINISH_HEAD_LIVE = "Finish_head_live";
	public const string EVENT_FINSH_DOUBLE_CLICK = "Finsh_double_click";
	public const string EVENT_FINSH_LUCKYSPIN_CLICK = "Finsh_luckyspin_click";
	/// <summary>
	/// timeup
	/// </summary>
	public const string EVENT_TIMEISUP_RETRY = "Timeisup_retry";
	/// <summary>
	/// Time-up header events use a "Timeisup_head_" prefix; retry sits outside the head segment.
	/// </summary>
	public const string EVENT_TIMEISUP_HEAD_COINS = "Timeisup_head_coins";
	public const string EVENT_TIMEISUP_HEAD_LIVE = "Timeisup_head_live";
	public const string EVENT_TIMEISUP_HEAD_BACK = "Timeisup_head_back";
	/// <summary>
	/// lukcyspin
	/// </summary>
	public const string EVENT_LUCKYSPIN_SPINAGAIN = "Luckyspin_spinagain";
	/// <summary>
	/// Spin-again, close and ok are three separate outcomes of the lucky spin panel.
	/// </summary>
	public const string EVENT_LUCKYSPIN_CLOSE = "Luckyspin_close";
	public const string EVENT_LUCKYSPIN_OK = "Luckyspin_ok";
	/// <summary>
	/// finish页 推荐
	/// </summary>
	public const string EVENT_FINISH_ALL_LEVEL_RECOMM_SHOW = "Finish_all_level_recomm_show";//已通关关卡推荐
	/// <summary>
	/// Each recommendation type has a show and a click string, so both are kept side by side for
	/// the same type.
	/// </summary>
	public const string EVENT_FINISH_ALL_LEVEL_RECOMM_CLICK = "Finish_all_level_recomm_click";//已通关关卡推荐
	public const string EVENT_FINISH_RECOMM_SHOW = "Finish_Recomm_show";//自定义游戏推荐
	public const string EVENT_FINISH_RECOMM_CLICK = "Finish_Recomm_click";//自定义游戏推荐
	public const string EVENT_FINISH_HINT_AD_PLAY = "Finish_hint_ad_play";//broad广告
	public const string EVENT_FINISH_INTERSTITIAL_AD_SHOW = "Finish_interstitial_ad_show";//横插广告
	/// <summary>
	/// 教育类
	/// </summary>
	public const string PAGE_FD4_LEVEL_REMINDER_CLOSE = "Fd4_level_reminder_close";
	/// <summary>
	/// These constants carry a PAGE_ prefix yet live in the event class; the matching reminder, win
	/// and fail _show values are in FireBasePageName.
	/// </summary>
	public const string PAGE_FD4_LEVEL_REMINDER_PLAY = "Fd4_level_reminder_play";
	public const string PAGE_FD4_LEVEL_WIN_BACK = "Fd4_level_win_back";
	public const string PAGE_FD4_LEVEL_WIN_RETRY = "Fd4_level_win_retry";
	public const string PAGE_FD4_LEVEL_WIN_CONTINUE = "Fd4_level_win_continue";
	public const string PAGE_FD4_LEVEL_WIN_ANSWER = "Fd4_level_win_answer";
	public const string PAGE_FD4_LEVEL_FAIL_BACK = "Fd4_level_fail_back";
	public const string PAGE_FD4_LEVEL_FAIL_RETRY = "Fd4_level_fail_retry";
	public const string PAGE_FD4_LEVEL_FAIL_ANSWER = "Fd4_level_fail_answer";
	public const string PAGE_FD4_LEVEL_FAIL_GIVEUP = "Fd4_level_fail_giveup";
}
