// Stand-in for the app's backend: accounts, sign-ins, tokens, OTP and activation codes, kept in memory and checked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A device the account signed in from, with the token issued to it.</summary>
    public sealed class Device
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceModel { get; set; }
        public string Token { get; set; }
        public DateTime LastLogin { get; set; }
    }

    /// <summary>The score the app uploaded for one part (up_point).</summary>
    public sealed class PartScore
    {
        public int LevelId { get; set; }
        public int UnitId { get; set; }
        public int LessonId { get; set; }
        public int PartId { get; set; }
        public float Score { get; set; }
        /// <summary>The arrSteps JSON: {"stepId":{"point":f,"result":{"round":{"content":s,"point":f}}}}.</summary>
        public JObject Steps { get; set; }
    }

    /// <summary>One account record. A new account has no VIP days.</summary>
    public sealed class Account
    {
        public int UserId { get; set; }
        public int ProfileId { get; set; }
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Email { get; set; } = "";
        public string Phone { get; set; } = "";
        public string FullName { get; set; } = "";
        public string Birthday { get; set; } = "";
        public string Gender { get; set; } = "";
        public string Address { get; set; } = "";
        public int AvatarBytes { get; set; }
        public int DaysVip { get; set; }
        public int DaysVipClass { get; set; }
        public int DaysVipMath { get; set; }
        public int DaysVipStory { get; set; }
        /// <summary>The activation code this account redeemed, or "".</summary>
        public string ActiveCode { get; set; } = "";
        public string TypeUser { get; set; } = "";
        public string TypeGate { get; set; } = "";
        public int SchoolStartLevel { get; set; } = 224;
        public string SchoolClass { get; set; } = "1A";
        public List<Device> Devices { get; } = new List<Device>();
        /// <summary>User settings by key (get/update_user_setting).</summary>
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();
        public Dictionary<int, PartScore> PartScores { get; } = new Dictionary<int, PartScore>();
        /// <summary>Energy stars voted per lesson id.</summary>
        public Dictionary<int, int> EnergyVotes { get; } = new Dictionary<int, int>();
        public HashSet<string> ReadNotifications { get; } = new HashSet<string>();
        /// <summary>Ids of the stickers this profile has collected (none unless a test adds them).</summary>
        public List<string> UnlockedStickers { get; } = new List<string>();
        public int LastLevelId { get; set; }
        public int LastUnitId { get; set; }
        public int LastLessonId { get; set; }

        public bool HasToken(string token)
        {
            return !string.IsNullOrEmpty(token) && Devices.Any(d => d.Token == token);
        }
    }

    public sealed partial class BackendServer
    {
        private sealed class ActivationCode
        {
            public string Code;
            public int Days, DaysClass, DaysMath, DaysStory;
            public int UsedBy; // user id, 0 while unused
        }

        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<string, ActivationCode> activationCodes = new Dictionary<string, ActivationCode>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> otps = new Dictionary<string, string>();
        /// <summary>Phones whose OTP was just checked; each allows one phone sign-in.</summary>
        private readonly HashSet<string> checkedPhones = new HashSet<string>();
        private int nextUserId = 1001;
        private int nextProfileId = 5001;

        private void LoadSeedAccounts()
        {
            string path = Path.Combine(dataFolder, "accounts.json");
            if (!File.Exists(path)) return;
            foreach (JObject seed in JArray.Parse(File.ReadAllText(path)))
            {
                Account account = NewAccount();
                account.Username = (string)seed["username"] ?? "";
                account.Password = (string)seed["password"] ?? "";
                account.Email = (string)seed["email"] ?? "";
                account.Phone = (string)seed["phone"] ?? "";
                account.FullName = (string)seed["fullName"] ?? "";
            }
        }

        private void AddAccountRoutes()
        {
            routes["/api/create_new_user"] = CreateNewUser;
            routes["/api/login_by_username_password"] = r => LoginWithPassword(r, AccountByName(r.Get("username")));
            routes["/api/login_by_email_password"] = r => LoginWithPassword(r, accounts.FirstOrDefault(a => Same(a.Email, r.Get("email"))));
            routes["/api/login_offline_user"] = r => LoginWithPassword(r, AccountByName(r.Get("username")));
            routes["/api/login_by_google"] = LoginByGoogle;
            routes["/api/login_by_phone_numbers"] = LoginByPhone;
            routes["/api/login_by_active_code"] = LoginByActiveCode;
            routes["/api/update_user_phone"] = UpdateUserPhone;
            routes["/api/validate_token"] = ValidateToken;
            routes["/api/user_info"] = UserInfo;
            routes["/api/update_profile_info"] = UpdateProfileInfo;
            routes["/api/update_user_info"] = UpdateUserInfo;
            routes["/api/get_otp"] = GetOtp;
            routes["/api/check_otp"] = CheckOtp;
            routes["/api/get_list_device"] = ListDevices;
            routes["/api/delete_device"] = DeleteDevice;
            routes["/api/update_user_setting"] = UpdateUserSetting;
            routes["/api/get_user_setting"] = GetUserSetting;
            routes["/api/check_using_code_b2b"] = CheckUsingCode;
            routes["/api/save_type_user"] = SaveTypeUser;
        }

        // ---- sign-in ----

        private object CreateNewUser(Request request)
        {
            Account account = NewAccount();
            account.Birthday = request.Get("birthday") ?? "";
            return SignedIn(account, request, "created");
        }

        private object LoginWithPassword(Request request, Account account)
        {
            string password = request.Get("password");
            if (account == null || string.IsNullOrEmpty(password) || account.Password != password)
            {
                return new { resultCode = 0, errorCode = 1, message = "Wrong user name or password" };
            }
            return SignedIn(account, request, "signed in");
        }

        /// <summary>Google (by user name / e-mail) or phone sign-in of SollabexTH_LoginService: finds or creates the account.</summary>
        private object LoginByGoogle(Request request)
        {
            string login = request.Get("username");
            if (string.IsNullOrWhiteSpace(login)) return Fail("no user name");
            Account account = accounts.FirstOrDefault(a => Same(a.Username, login) || Same(a.Email, login));
            if (account == null)
            {
                account = NewAccount();
                account.Username = login.Trim();
                if (login.Contains("@")) account.Email = login.Trim();
            }
            if (string.IsNullOrEmpty(account.FullName)) account.FullName = request.Get("full_name") ?? "";
            return SignedIn(account, request, "signed in");
        }

        /// <summary>
        /// Phone sign-in (headers from ApiLoginByPhoneNumbers, form from SollabexTH_LoginService) of a phone whose OTP
        /// was just checked: finds or creates the account.
        /// </summary>
        private object LoginByPhone(Request request)
        {
            string phone = (request.Get("phone") ?? "").Trim();
            if (!checkedPhones.Remove(phone)) return Fail("The phone number is not verified");
            Account account = accounts.FirstOrDefault(a => Same(a.Phone, phone));
            if (account == null)
            {
                account = NewAccount();
                account.Phone = phone;
                account.FullName = request.Get("full_name") ?? "";
            }
            return SignedIn(account, request, "signed in");
        }

        /// <summary>resultCode 0: no such code; 2: already used (phone = that account's phone); 1: redeemed and signed in.</summary>
        private object LoginByActiveCode(Request request)
        {
            string code = (request.Get("code") ?? "").Trim();
            if (code.Length == 0 || !activationCodes.TryGetValue(code, out ActivationCode entry))
            {
                return new { resultCode = 0, message = "Invalid activation code", phone = "" };
            }
            if (entry.UsedBy != 0)
            {
                return new { resultCode = 2, message = "This code has already been used", phone = AccountById(entry.UsedBy)?.Phone ?? "" };
            }
            Account account = AccountById(request.GetInt("userid")) ?? NewAccount();
            entry.UsedBy = account.UserId;
            account.ActiveCode = entry.Code;
            account.DaysVip += entry.Days;
            account.DaysVipClass += entry.DaysClass;
            account.DaysVipMath += entry.DaysMath;
            account.DaysVipStory += entry.DaysStory;
            return SignedIn(account, request, "activated");
        }

        private object ValidateToken(Request request)
        {
            Account account = AccountById(request.GetInt("userid"));
            bool valid = account != null && account.HasToken(request.Get("token"));
            return new { resultCode = valid ? 1 : 0, message = valid ? "valid" : "invalid token" };
        }

        // ---- OTP ----

        private object GetOtp(Request request)
        {
            string phone = (request.Get("phone") ?? "").Trim();
            if (phone.Length < 6 || !phone.All(c => char.IsDigit(c) || c == '+'))
            {
                return Fail("Invalid phone number");
            }
            string code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6", CultureInfo.InvariantCulture);
            otps[phone] = code;
            Console.WriteLine("[server] OTP for " + phone + ": " + code);
            return new { resultCode = 1, message = "OTP sent" };
        }

        private object CheckOtp(Request request)
        {
            string phone = (request.Get("phone") ?? "").Trim();
            string otp = (request.Get("otp") ?? "").Trim();
            if (!otps.TryGetValue(phone, out string code) || code != otp)
            {
                return Fail("Incorrect OTP");
            }
            otps.Remove(phone);
            checkedPhones.Add(phone);
            return new { resultCode = 1, message = "OTP accepted" };
        }

        // ---- the account record ----

        private object UserInfo(Request request)
        {
            Account account = AccountById(request.GetInt("userid"));
            if (account == null) return Fail("unknown user");
            return MainInfo(account);
        }

        private object UpdateUserPhone(Request request)
        {
            Account account = AuthorizedAccount(request, "userid");
            if (account == null) return new { resultCode = 0, message = "invalid token", phoneVip = "" };
            string phone = (request.Get("phone") ?? "").Trim();
            if (phone.Length == 0) return new { resultCode = 0, message = "no phone number", phoneVip = "" };
            if (accounts.Any(a => a != account && Same(a.Phone, phone)))
            {
                return new { resultCode = 0, message = "This phone number belongs to another account", phoneVip = "2" };
            }
            account.Phone = phone;
            return AccountReply(account, request.Get("token"), "phone updated");
        }

        /// <summary>Multipart form: fullname, birthday, gender, profileid, token, image.</summary>
        private object UpdateProfileInfo(Request request)
        {
            Account account = AuthorizedAccount(request, "profileid");
            if (account == null) return Fail("invalid token");
            account.FullName = request.Get("fullname") ?? account.FullName;
            account.Birthday = request.Get("birthday") ?? account.Birthday;
            account.Gender = request.Get("gender") ?? account.Gender;
            if (request.Files.TryGetValue("image", out byte[] image)) account.AvatarBytes = image.Length;
            return AccountReply(account, request.Get("token"), "profile updated");
        }

        /// <summary>Form: userid, token and one of fullname, phone, username, email, address, password.</summary>
        private object UpdateUserInfo(Request request)
        {
            Account account = AuthorizedAccount(request, "userid");
            if (account == null) return Fail("invalid token");
            string username = request.Get("username");
            if (username != null && accounts.Any(a => a != account && Same(a.Username, username))) return Fail("This user name is taken");
            string phone = request.Get("phone");
            if (phone != null && accounts.Any(a => a != account && Same(a.Phone, phone))) return Fail("This phone number is taken");
            string email = request.Get("email");
            if (email != null && accounts.Any(a => a != account && Same(a.Email, email))) return Fail("This e-mail is taken");

            account.FullName = request.Get("fullname") ?? account.FullName;
            account.Phone = phone ?? account.Phone;
            account.Username = username ?? account.Username;
            account.Email = email ?? account.Email;
            account.Address = request.Get("address") ?? account.Address;
            account.Password = request.Get("password") ?? account.Password;
            return AccountReply(account, request.Get("token"), "updated");
        }

        private object ListDevices(Request request)
        {
            Account account = AuthorizedAccount(request, "userId");
            if (account == null) return Fail("invalid token");
            return new
            {
                resultCode = 1,
                data = account.Devices.Select(d => new
                {
                    deviceid = d.DeviceId,
                    deviceName = d.DeviceName,
                    deviceModel = d.DeviceModel,
                    lastLogin = d.LastLogin.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }).ToList()
            };
        }

        private object DeleteDevice(Request request)
        {
            Account account = AuthorizedAccount(request, "userId");
            if (account == null) return Fail("invalid token");
            int removed = account.Devices.RemoveAll(d => d.DeviceId == request.Get("deviceid"));
            return removed == 0 ? Fail("unknown device") : new { resultCode = 1, message = "device removed" };
        }

        private object UpdateUserSetting(Request request)
        {
            Account account = AuthorizedAccount(request, "profileid");
            string key = request.Get("key");
            if (account == null) return Fail("invalid token");
            if (string.IsNullOrEmpty(key)) return Fail("no key");
            account.Settings[key] = request.Get("value") ?? "";
            return new { resultCode = 1, message = "saved" };
        }

        private object GetUserSetting(Request request)
        {
            Account account = AuthorizedAccount(request, "profileid");
            string key = request.Get("key") ?? "";
            if (account == null) return Fail("invalid token");
            account.Settings.TryGetValue(key, out string value);
            return new { resultCode = 1, data = new { key, value = value ?? "" } };
        }

        /// <summary>ApiSaveTypeUser: records userid, type_user, type_gate.</summary>
        private object SaveTypeUser(Request request)
        {
            Record(request);
            Account user = AccountById(request.GetInt("userid"));
            if (user == null) return Fail("unknown user");
            user.TypeUser = request.Get("type_user") ?? "";
            user.TypeGate = request.Get("type_gate") ?? "";
            return new { resultCode = 1, message = "saved" };
        }

        /// <summary>GET (accountid): whether the account redeemed a code.</summary>
        private object CheckUsingCode(Request request)
        {
            Account account = AccountById(request.GetInt("accountid"));
            bool used = account != null && account.ActiveCode.Length > 0;
            return new { resultCode = used ? 1 : 0, message = used ? "code in use" : "no code" };
        }

        // ---- helpers ----

        private Account NewAccount()
        {
            var account = new Account { UserId = nextUserId++, ProfileId = nextProfileId++ };
            accounts.Add(account);
            return account;
        }

        /// <summary>An account by user id or profile id (the two ranges don't overlap).</summary>
        private Account AccountById(int id)
        {
            return id <= 0 ? null : accounts.FirstOrDefault(a => a.UserId == id || a.ProfileId == id);
        }

        private Account AccountByName(string username)
        {
            return accounts.FirstOrDefault(a => Same(a.Username, username));
        }

        /// <summary>The account named by the id field, if the request's token is one of its tokens.</summary>
        private Account AuthorizedAccount(Request request, string idField)
        {
            Account account = AccountById(request.GetInt(idField));
            return account != null && account.HasToken(request.Get("token")) ? account : null;
        }

        /// <summary>
        /// For calls that read or record learning progress: the account named by one of the id fields. A token, when
        /// the app sends one, must be the account's (a guest's token is never saved in PlayerPrefs, so some calls come
        /// without one).
        /// </summary>
        private Account ProgressAccount(Request request, params string[] idFields)
        {
            foreach (string field in idFields)
            {
                Account account = AccountById(request.GetInt(field));
                if (account == null) continue;
                string token = request.Get("token");
                return string.IsNullOrEmpty(token) || account.HasToken(token) ? account : null;
            }
            return null;
        }

        /// <summary>A sign-in: issues a new token to the calling device, then answers as AccountReply.</summary>
        private object SignedIn(Account account, Request request, string message)
        {
            string deviceId = request.Get("deviceid") ?? "";
            Device device = account.Devices.FirstOrDefault(d => d.DeviceId == deviceId);
            if (device == null)
            {
                device = new Device { DeviceId = deviceId };
                account.Devices.Add(device);
            }
            device.DeviceName = request.Get("deviceName") ?? device.DeviceName ?? "";
            device.DeviceModel = request.Get("deviceModel") ?? device.DeviceModel ?? "";
            device.LastLogin = DateTime.Now;
            device.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            return AccountReply(account, device.Token, message);
        }

        /// <summary>
        /// The app parses a sign-in or update reply twice (a status class, then UserInfo), so one object carries
        /// resultCode/message/... and info/users/access_token.
        /// </summary>
        private static object AccountReply(Account account, string token, string message)
        {
            return new
            {
                resultCode = 1,
                errorCode = 0,
                message,
                isOfflineChannel = "",
                token,
                phone = account.Phone,
                phoneVip = "",
                info = MainInfo(account),
                users = new[] { new { id = account.ProfileId, fullname = account.FullName, birthday = account.Birthday, gender = account.Gender } },
                access_token = new[] { new { token } }
            };
        }

        private static object MainInfo(Account account)
        {
            return new
            {
                id = account.UserId,
                username = account.Username,
                email = account.Email,
                phone = account.Phone,
                fullname = account.FullName,
                days_vip = account.DaysVip,
                days_vip_class = account.DaysVipClass,
                days_vip_math = account.DaysVipMath,
                days_vip_story = account.DaysVipStory,
                attach_phone = account.Phone,
                active_code = account.ActiveCode,
                voucher_id = "",
                active_state = "0"
            };
        }
    }
}
