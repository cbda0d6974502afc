/// <summary>
/// Ad mode constants, each on its own bit, so they can be OR-combined into one mask.
/// </summary>
public static class AdManagerMode
{
	public const int Banner = 1;
	public const int Interstitial = 16;
	public const int Video = 256;
}
