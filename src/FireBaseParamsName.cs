/// <summary>
/// 标准参数
/// </summary>
public static class FireBaseParamsName {

	/// <summary>
	/// Parameter keys are lowercase snake_case, unlike the capitalized event and page values, and
	/// must match exactly.
	/// </summary>
	public const string PARAMS_TOTAL_TIME_USED = "total_time_used";
	public const string PARAMS_WATCH_VIDEO_COUNT = "watch_video_count";
	public const string PARAMS_WRONG_COUNT = "wrong_count";
	public const string PARAMS_REFER_MODE = "refer_mode";
	public const string PARAMS_REFER_KEY_WORD = "refer_key_word";
	public const string PARAMS_INFO = "info";
}
