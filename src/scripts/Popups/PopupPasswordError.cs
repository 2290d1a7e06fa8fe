/// <summary>
/// The error popup shown for a wrong password.
/// </summary>
public class PopupPasswordError : PopupError
{
}
