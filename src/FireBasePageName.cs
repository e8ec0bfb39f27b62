/// <summary>
/// 标准页面
/// </summary>
public static class FireBasePageName {
	/// <summary>
	/// Page values end in "_show"; the Fd4 reminder, win and fail entries share their prefix with
	/// the Fd4 action strings in FireBaseEventName.
	/// </summary>
	public const string PAGE_LIVE_EMPTY_SHOW = "Live_empty_show";
	public const string PAGE_LIVE_STATUS_SHOW = "Live_status_show";
	public const string PAGE_STORE_SHOW = "Store_show";
	public const string PAGE_TIMEISUP_SHOW = "Timeisup_show";
	public const string PAGE_FINISH_SHOW = "Finish_show";
	/// <summary>
	/// 教育类
	/// </summary>
	public const string PAGE_FD4_LEVEL_REMINDER_SHOW = "Fd4_level_reminder_show";
	public const string PAGE_FD4_LEVEL_WIN_SHOW = "Fd4_level_win_show";
	public const string PAGE_FD4_LEVEL_FAIL_SHOW = "Fd4_level_fail_show";
}
