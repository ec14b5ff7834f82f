/*
 * Groups a code verifier with its challenge and challenge method as plain fields.
 */
namespace Ralvania.OAuth
{
    public struct CodeVerifier
    {
        public string codeVerifier;
        public string codeChallenge;
        public string method;
    }
}
