namespace TalreLin.BigNumbers.Core.Tutorial.Pages
{
}
