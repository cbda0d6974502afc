/// <summary>
/// Two-way choice between Next and Close; Next is 0, so it is the default value.
/// </summary>
public enum ClearType
{
    Next,
    Close
}
