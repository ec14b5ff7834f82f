namespace com.ralvania.browser
{
}
