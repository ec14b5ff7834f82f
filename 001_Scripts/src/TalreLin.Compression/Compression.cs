namespace TalreLin.Compression
{
}
