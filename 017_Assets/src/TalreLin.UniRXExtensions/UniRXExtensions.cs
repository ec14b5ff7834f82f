namespace TalreLin.UniRXExtensions
{
}
