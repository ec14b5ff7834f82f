namespace OAuthPlugin
{
}
