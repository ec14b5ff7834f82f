namespace TalreLin.Persistence.Json.Serialization.Converters
{
}
