/*
 * Hands out loggers; the Type argument is ignored and every call returns a new Logger.
 */
using System;

namespace TalreLin.BigNumbers.Analytics
{ 
    public class LogManager
    {
        public static Logger getLogger(Type T)
        {
            return new Logger();
        }
    }
}
