namespace TellaRel.UserDialogSystem.ViewController
{
}
