/*
 * Holds six public string fields with no logic or validation.
 */
namespace IxtaNix
{
    public class UserInfomation
    {
        public string _name;
        public string _phone;
        public string _username;
        public string _password;
        public string _email;
        public string _address;
    }

}
