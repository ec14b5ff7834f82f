using System;

namespace TalreLin.BigNumbers.Utilities
{
    public static class EnumUtility
    {
        public static T Parse<T>(string _value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), _value);
        }
    }
}
