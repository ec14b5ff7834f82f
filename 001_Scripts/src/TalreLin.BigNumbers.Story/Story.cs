namespace TalreLin.BigNumbers.Story
{
}
