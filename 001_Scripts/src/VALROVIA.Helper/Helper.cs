namespace VALROVIA.Helper
{
}
