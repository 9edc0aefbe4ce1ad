/*
 * Data contract for a login token response. Each field is bound to the key named in its DataMember
 * attribute. Every value, including expires_in and errcode, is held as a string, and keys absent
 * from the input leave their fields null.
 */
using System.Runtime.Serialization;
namespace TorneBex.DJTool.forms
{
    [DataContractAttribute]
    class LoginInfo
    {
        [DataMember(Name = "access_token")]
        public string  access_token;
        [DataMember(Name = "expires_in")]
        public string expires_in;
        [DataMember(Name = "refresh_token")]
        public string refresh_token;
        [DataMember(Name = "token_type")]
        public string token_type;
        [DataMember(Name = "openid")]
        public string openid;
        [DataMember(Name = "request")]
        public string request;
        /// <summary>
        /// Unlike ResultBase.errcode, this is a string and is not parsed.
        /// </summary>
        [DataMember(Name = "errcode")]
        public string errcode;
        [DataMember(Name = "msg")]
        public string msg;
    }
}
