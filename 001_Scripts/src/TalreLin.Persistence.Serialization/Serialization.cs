namespace TalreLin.Persistence.Serialization
{
}
