using System;
using WinOfflineReader.Json;

namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Account types stored in ioffline_user.usertype and ioffline_sites_master.usertype: "normal" for
    /// a personal login, and the "inst" and "instUser" that EntitlementGetFileCommand stores.
    /// </summary>
    public class AccountType
    {
        public static readonly AccountType NORMAL = new AccountType("normal");
        public static readonly AccountType INSTITUTIONAL = new AccountType("inst");
        public static readonly AccountType INSTITUTIONAL_USER = new AccountType("instUser");

        private AccountType(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        /// <summary>
        /// The numeric account type sent to the institutional bookshelf call and stored as a book's
        /// applyrule: 0 for a personal account, 1 for an institution, 2 for an institution's user.
        /// A type already given as a number keeps it; anything else is 0.
        /// </summary>
        public static int intAccountType(string type)
        {
            if (type == INSTITUTIONAL.Value)
                return 1;
            if (type == INSTITUTIONAL_USER.Value)
                return 2;
            int number;
            return int.TryParse(type, out number) ? number : 0;
        }

        /// <summary>
        /// The account type a Scholar token stands for. A token without an authType is a personal
        /// login; an institution's token carries one, and has a userId only when one of the
        /// institution's users signed in.
        /// </summary>
        public static string ScholarAccounttype(Scholar_Token_Parser token)
        {
            if (string.IsNullOrEmpty(token.AuthType))
                return NORMAL.Value;
            if (string.IsNullOrEmpty(token.USERID))
                return INSTITUTIONAL.Value;
            return INSTITUTIONAL_USER.Value;
        }

        /// <summary>
        /// True when the token's institution works on the eLibrary model, where titles are checked
        /// out for a time; its authType then names that model.
        /// </summary>
        public static bool ScholarBussinessmodel(Scholar_Token_Parser token)
        {
            return string.Equals(token.AuthType, "eLibrary", StringComparison.OrdinalIgnoreCase);
        }
    }
}
