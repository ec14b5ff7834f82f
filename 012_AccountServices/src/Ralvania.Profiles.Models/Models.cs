namespace Ralvania.Profiles.Models
{
}
