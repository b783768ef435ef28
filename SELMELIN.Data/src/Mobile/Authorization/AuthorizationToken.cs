/*
 * Packs a username, password and person ID into an encrypted forms-authentication ticket string
 * and reads it back. The token object travels as JSON in the ticket's user data. A token counts as
 * valid only if decryption succeeds and the ticket has not expired.
 */
using System;
using System.Web.Security;

using System.Web.Script.Serialization;

namespace SELMELIN.Data.Mobile.Authorization
{
    public class AuthorizationToken
    {
        public AuthorizationToken()
        {
            Username = string.Empty;
            Password = string.Empty;
            PersonID = 0;
        }

        public AuthorizationToken(string username, string password)
        {
            Username = username;
            Password = password;
            PersonID = 0;
        }

        public AuthorizationToken(string username, string password, Int32 user_id)
        {
            Username = username;
            Password = password;
            PersonID = user_id;
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public Int32 PersonID { get; set; }
    }

    public class AuthorizationTokenManager
    {
        public static string GenerateAuthorizationToken(AuthorizationToken token)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string data = serializer.Serialize(token);

            // Version-1 persistent ticket that expires 365 days after issue, carrying the JSON
            // copy of the whole token in UserData.
            FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(1, token.Username, DateTime.Now, DateTime.Now.AddDays(365), true, data);

            // Now encrypt the ticket
            return FormsAuthentication.Encrypt(authTicket);
        }

        /// <summary>
        /// Expiry is not checked here; only UserData is deserialized back into a token, and
        /// AuthorizationTokenIsValid is the method that checks expiry.
        /// </summary>
        public static AuthorizationToken DecryptAuthorizationToken(string token)
        {
            FormsAuthenticationTicket authTicket = FormsAuthentication.Decrypt(token);

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Deserialize<AuthorizationToken>(authTicket.UserData);
        }

        public static bool AuthorizationTokenIsValid(string token)
        {
            // Starts false so that any exception, such as one from a string that cannot be
            // decrypted, yields false instead of propagating.
            bool result = false;
            try
            {
                FormsAuthenticationTicket authTicket = FormsAuthentication.Decrypt(token);

                result = !authTicket.Expired;
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
