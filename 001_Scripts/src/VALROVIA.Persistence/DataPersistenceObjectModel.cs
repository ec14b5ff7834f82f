using System;
using System.Collections.Generic;

namespace VALROVIA.Persistence
{
    [Serializable]
    public class DataPersistenceObjectModel
    {
        private Dictionary<string, object> data = new Dictionary<string, object>();

        public Dictionary<string, object> GetData()
        {
            return data;
        }
    }
}
