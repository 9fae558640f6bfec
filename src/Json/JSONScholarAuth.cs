using System.Runtime.Serialization;

namespace WinOfflineReader.Json
{
    /// <summary>
    /// Scholar sign-in reply, also read for the launch-token reply. STATUS is "200" on success;
    /// otherwise Error carries the server's code and message.
    /// </summary>
    [DataContract]
    public class AuthResponse_ScholarJParser
    {
        [DataMember(Name = "status")]
        public string STATUS { get; set; }

        [DataMember(Name = "error", EmitDefaultValue = false)]
        public Error Error { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public ScholarAuthData Data { get; set; }
    }

    [DataContract]
    public class ScholarAuthData
    {
        [DataMember(Name = "token")]
        public string TOKEN { get; set; }

        [DataMember(Name = "refreshToken")]
        public string REFRESHTOKEN { get; set; }

        [DataMember(Name = "userData", EmitDefaultValue = false)]
        public ScholarAuthUserData UserData { get; set; }
    }

    /// <summary>
    /// LoginAt is kept as the text the server sent.
    /// </summary>
    [DataContract]
    public class ScholarAuthUserData
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "loginAt")]
        public string LoginAt { get; set; }
    }

    /// <summary>
    /// Body of a failed Scholar sign-in.
    /// </summary>
    [DataContract]
    public class ErrorLoginResponse_Scholar
    {
        [DataMember(Name = "error", EmitDefaultValue = false)]
        public Error Error { get; set; }
    }

    /// <summary>
    /// The claims of the Scholar JWT, as UserTokenParser decodes them from the token's payload.
    /// </summary>
    [DataContract]
    public class Scholar_Token_Parser
    {
        /// <summary>
        /// Expiry, in seconds since 1970.
        /// </summary>
        [DataMember(Name = "exp")]
        public long EXP { get; set; }

        [DataMember(Name = "sub")]
        public string SUB { get; set; }

        [DataMember(Name = "userId")]
        public string USERID { get; set; }

        [DataMember(Name = "institutionId")]
        public string InstitutionId { get; set; }

        [DataMember(Name = "firstName")]
        public string FirstName { get; set; }

        [DataMember(Name = "authType")]
        public string AuthType { get; set; }
    }

    /// <summary>
    /// Institution reply; only data.institution is read.
    /// </summary>
    [DataContract]
    public class Scholar_Institution_Data
    {
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public ScholarInstitutionDataParameters data { get; set; }
    }

    [DataContract]
    public class ScholarInstitutionDataParameters
    {
        [DataMember(Name = "institution", EmitDefaultValue = false)]
        public ScholarInstitution institution { get; set; }
    }

    [DataContract]
    public class ScholarInstitution
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "tenantId")]
        public string TenantId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
