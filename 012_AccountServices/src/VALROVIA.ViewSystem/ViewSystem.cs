namespace VALROVIA.ViewSystem
{
}
