/*
 * Holds one shared flag; the installer binds a single instance, which controllers write and
 * components read.
 */
namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationMode 
    {
        public bool Enabled { get; set; }
    } 
} 
