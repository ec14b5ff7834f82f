namespace CloudRalvania
{
}
