/*
 * Stores the signed-in user's username, password and client name in platform settings. The
 * password goes through the platform's Encrypt on save and Decrypt on read. An empty stored client
 * name falls back to the environment's logon restriction, so ClientName is rarely empty, even
 * after Clear.
 */
namespace PriteLix.Engagement.Common
{
    public class CredentialsService
    {
        private const string UsernameKey = "Username";
		private const string PasswordKey = "Password";
		private const string ClientNameKey = "ClientName";

        public static string Username
        {
			get { return PlatformService.ReadSetting(UsernameKey, string.Empty); }
        }

        public static string Password
        {
			get
            {
				var result = PlatformService.ReadSetting(PasswordKey, string.Empty);
                // An empty stored value is returned directly, so Decrypt is never called on it.
                // This matches the save path, which writes empty passwords unencrypted.
                if (string.IsNullOrEmpty(result))
                    return string.Empty;
                return PlatformService.Decrypt(result);
            }
        }

        public static string ClientName
        {
			get 
            {
                var result = PlatformService.ReadSetting(ClientNameKey, string.Empty);
                if (result == string.Empty)
                    result = ConfigurationService.ClientOrClientGroupLogonRestriction;
                return result;
            }
        }

        public static void SaveUsernameAndPasswordAndClient(string username, string password, string clientName)
        {
			PlatformService.WriteSetting(UsernameKey, username);
            
            if(string.IsNullOrEmpty(password))
				PlatformService.WriteSetting(PasswordKey, string.Empty);
            else 
				PlatformService.WriteSetting(PasswordKey, PlatformService.Encrypt(password));

			PlatformService.WriteSetting(ClientNameKey, clientName);
        }

        public static bool HaveCredentials
        {
            // All three must be non-empty. Because ClientName falls back to the restriction, in
            // practice this depends on username and password unless the restriction is empty.
            get { return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ClientName); }
        }
        
        public static void Clear()
        {
			// Writes empty strings rather than removing keys; the getters treat empty as missing.
			PlatformService.WriteSetting(UsernameKey, string.Empty);
			PlatformService.WriteSetting(PasswordKey, string.Empty);
			PlatformService.WriteSetting(ClientNameKey, string.Empty);
        }
    }
}
