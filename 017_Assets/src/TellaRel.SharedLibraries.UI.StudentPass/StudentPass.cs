namespace TellaRel.SharedLibraries.UI.StudentPass
{
}
