using System;

namespace TalreLin.BigNumbers.Utilities
{
    public static class EnumUtility
    {
        // default(T) when the name is not one of T's: House drops the elements whose names its enum lacks
        public static T Parse<T>(string _value) where T : struct
        {
            T value;
            Enum.TryParse(_value, out value);
            return value;
        }
    }
}
