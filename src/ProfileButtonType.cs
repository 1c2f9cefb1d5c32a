/// <summary>
/// Kinds of profile button: existing profile, new profile, or one downloading.
/// </summary>
public enum ProfileButtonType
{
	ProfileButton,
	NewProfileButton,
	ProfileDownloadingButton
}
