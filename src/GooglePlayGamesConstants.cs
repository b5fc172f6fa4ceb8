/*
 * Holds fixed strings for an OAuth2 code exchange: the token endpoint, a web client secret and a
 * redirect URI.
 */
namespace PrivoTro.DragonFire
{
public class GooglePlayGamesConstants
{
	public const string GooglePlayGamesAccessTokenURL = "https://accounts.google.com/o/oauth2/token";
	public const string WebAppClientSecret = "YOUR_WEB_APP_CLIENT_SECRET";
	public const string WebAppClientRedirectUri ="https://www.google.com/oauth2callback";
}
}
