/// <summary>
/// Exposes two static message strings as public fields, readable without creating an instance.
/// </summary>
public class StringLibrary
{
    public StringLibrary()
    {
    }

    public static string INVALID_ACCOUNT_INFO = "Thông tin đăng nhập không đúng";
    public static string INVALID_PHONE_INPUT = "Vui lòng nhập đúng số điện thoại";
}
