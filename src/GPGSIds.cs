/// <summary>
/// Holds sixty achievement identifier strings as public constants, named by one or two numbers and
/// declared in no numeric order. Because each is a const, its value is compiled into every caller,
/// so callers in other assemblies must be rebuilt before a changed value reaches them. The class is
/// static and has no other members.
/// </summary>
public static class GPGSIds
{
	public const string achievement_1_10 = "YOUR_ACHIEVEMENT_ID_1_10";
	public const string achievement_1_11 = "YOUR_ACHIEVEMENT_ID_1_11";
	public const string achievement_3_2 = "YOUR_ACHIEVEMENT_ID_3_2";
	public const string achievement_3_3 = "YOUR_ACHIEVEMENT_ID_3_3";
	public const string achievement_3_4 = "YOUR_ACHIEVEMENT_ID_3_4";
	public const string achievement_3_5 = "YOUR_ACHIEVEMENT_ID_3_5";
	public const string achievement_3_6 = "YOUR_ACHIEVEMENT_ID_3_6";
	public const string achievement_3_7 = "YOUR_ACHIEVEMENT_ID_3_7";
	public const string achievement_3_8 = "YOUR_ACHIEVEMENT_ID_3_8";
	public const string achievement_3_9 = "YOUR_ACHIEVEMENT_ID_3_9";
	public const string achievement_3_20 = "YOUR_ACHIEVEMENT_ID_3_20";
	public const string achievement_2_2 = "YOUR_ACHIEVEMENT_ID_2_2";
	public const string achievement_2_3 = "YOUR_ACHIEVEMENT_ID_2_3";
	public const string achievement_2_4 = "YOUR_ACHIEVEMENT_ID_2_4";
	public const string achievement_2_5 = "YOUR_ACHIEVEMENT_ID_2_5";
	public const string achievement_2_6 = "YOUR_ACHIEVEMENT_ID_2_6";
	public const string achievement_2_7 = "YOUR_ACHIEVEMENT_ID_2_7";
	public const string achievement_2_8 = "YOUR_ACHIEVEMENT_ID_2_8";
	public const string achievement_2_9 = "YOUR_ACHIEVEMENT_ID_2_9";
	public const string achievement_1_20 = "YOUR_ACHIEVEMENT_ID_1_20";
	public const string achievement_2_10 = "YOUR_ACHIEVEMENT_ID_2_10";
	public const string achievement_2_11 = "YOUR_ACHIEVEMENT_ID_2_11";
	public const string achievement_2_12 = "YOUR_ACHIEVEMENT_ID_2_12";
	public const string achievement_2_13 = "YOUR_ACHIEVEMENT_ID_2_13";
	public const string achievement_2_14 = "YOUR_ACHIEVEMENT_ID_2_14";
	public const string achievement_2_15 = "YOUR_ACHIEVEMENT_ID_2_15";
	public const string achievement_2_16 = "YOUR_ACHIEVEMENT_ID_2_16";
	public const string achievement_2_17 = "YOUR_ACHIEVEMENT_ID_2_17";
	public const string achievement_1_2 = "YOUR_ACHIEVEMENT_ID_1_2";
	public const string achievement_1_3 = "YOUR_ACHIEVEMENT_ID_1_3";
	public const string achievement_1_4 = "YOUR_ACHIEVEMENT_ID_1_4";
	public const string achievement_1_5 = "YOUR_ACHIEVEMENT_ID_1_5";
	public const string achievement_1_6 = "YOUR_ACHIEVEMENT_ID_1_6";
	public const string achievement_1_7 = "YOUR_ACHIEVEMENT_ID_1_7";
	public const string achievement_1_8 = "YOUR_ACHIEVEMENT_ID_1_8";
	public const string achievement_1_9 = "YOUR_ACHIEVEMENT_ID_1_9";
	public const string achievement_1_12 = "YOUR_ACHIEVEMENT_ID_1_12";
	public const string achievement_2_19 = "YOUR_ACHIEVEMENT_ID_2_19";
	public const string achievement_1_13 = "YOUR_ACHIEVEMENT_ID_1_13";
	public const string achievement_1_14 = "YOUR_ACHIEVEMENT_ID_1_14";
	public const string achievement_1_15 = "YOUR_ACHIEVEMENT_ID_1_15";
	public const string achievement_1_16 = "YOUR_ACHIEVEMENT_ID_1_16";
	public const string achievement_1_17 = "YOUR_ACHIEVEMENT_ID_1_17";
	public const string achievement_1_18 = "YOUR_ACHIEVEMENT_ID_1_18";
	public const string achievement_1_19 = "YOUR_ACHIEVEMENT_ID_1_19";
	public const string achievement_2_20 = "YOUR_ACHIEVEMENT_ID_2_20";
	public const string achievement_3_10 = "YOUR_ACHIEVEMENT_ID_3_10";
	public const string achievement_3_11 = "YOUR_ACHIEVEMENT_ID_3_11";
	public const string achievement_3_12 = "YOUR_ACHIEVEMENT_ID_3_12";
	public const string achievement_3_13 = "YOUR_ACHIEVEMENT_ID_3_13";
	public const string achievement_3_14 = "YOUR_ACHIEVEMENT_ID_3_14";
	public const string achievement_3_15 = "YOUR_ACHIEVEMENT_ID_3_15";
	public const string achievement_3_16 = "YOUR_ACHIEVEMENT_ID_3_16";
	public const string achievement_3_17 = "YOUR_ACHIEVEMENT_ID_3_17";
	public const string achievement_3_18 = "YOUR_ACHIEVEMENT_ID_3_18";
	public const string achievement_3_19 = "YOUR_ACHIEVEMENT_ID_3_19";
	public const string achievement_2_18 = "YOUR_ACHIEVEMENT_ID_2_18";
	public const string achievement_1 = "YOUR_ACHIEVEMENT_ID_1";
	public const string achievement_2 = "YOUR_ACHIEVEMENT_ID_2";
	public const string achievement_3 = "YOUR_ACHIEVEMENT_ID_3";
}
