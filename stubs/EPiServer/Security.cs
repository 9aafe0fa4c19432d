// Stand-in for the CMS's users: the sample users of the content store, served through a membership
// provider, the editor check and the user profile.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Xml.Linq;
using EPiServer.Core;

namespace EPiServer.Security
{
    public static class PrincipalInfo
    {
        /// <summary>True for a signed-in user in the WebEditors or WebAdmins group.</summary>
        public static bool HasEditAccess
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null || context.User == null || !context.User.Identity.IsAuthenticated) return false;
                XElement user = SampleMembershipProvider.FindUser(context.User.Identity.Name);
                return user != null && ((string)user.Attribute("roles") ?? string.Empty).Split(',').Any(r => r == "WebEditors" || r == "WebAdmins");
            }
        }
    }

    /// <summary>Membership over the users element of the content store; read only.</summary>
    public class SampleMembershipProvider : MembershipProvider
    {
        internal static XElement FindUser(string name)
        {
            return ContentStore.Section("users", "user").FirstOrDefault(u => string.Equals((string)u.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        private MembershipUser ToMembershipUser(XElement user)
        {
            return user == null ? null : new MembershipUser(Name, (string)user.Attribute("name"), (string)user.Attribute("name"),
                (string)user.Attribute("email"), null, null, true, false, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
        }

        public override bool ValidateUser(string username, string password)
        {
            XElement user = FindUser(username);
            return user != null && (string)user.Attribute("password") == password;
        }

        public override MembershipUser GetUser(string username, bool userIsOnline) { return ToMembershipUser(FindUser(username)); }

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { return GetUser(providerUserKey as string, userIsOnline); }

        public override string GetUserNameByEmail(string email)
        {
            XElement user = ContentStore.Section("users", "user").FirstOrDefault(u => (string)u.Attribute("email") == email);
            return user == null ? null : (string)user.Attribute("name");
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            MembershipUserCollection users = new MembershipUserCollection();
            // pageIndex and pageSize are ignored, so every user comes back in one collection,
            // whereas the MembershipProvider contract returns only the asked page; totalRecords
            // still counts all users.
            foreach (XElement user in ContentStore.Section("users", "user")) users.Add(ToMembershipUser(user));
            totalRecords = users.Count;
            return users;
        }

        public override string ApplicationName { get; set; }
        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override int MaxInvalidPasswordAttempts { get { return 0; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override int MinRequiredPasswordLength { get { return 0; } }
        public override int PasswordAttemptWindow { get { return 0; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Clear; } }
        public override string PasswordStrengthRegularExpression { get { return string.Empty; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        /// <summary>
        /// From here to the end of the class each member throws NotSupportedException, so no user
        /// can be changed, created, deleted, searched or unlocked through this provider.
        /// </summary>
        public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) { throw new NotSupportedException(); }
        public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
    }
}

namespace EPiServer.Personalization
{
    public class EPiServerProfile
    {
        public string UserName { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }

        /// <summary>The profile of a sample user, or null for an unknown name.</summary>
        public static EPiServerProfile Get(string username)
        {
            XElement user = EPiServer.Security.SampleMembershipProvider.FindUser(username);
            return user == null ? null : new EPiServerProfile { UserName = username, FirstName = (string)user.Attribute("firstName"), LastName = (string)user.Attribute("lastName") };
        }
    }
}
