namespace VALROVIA.Commands
{
}
