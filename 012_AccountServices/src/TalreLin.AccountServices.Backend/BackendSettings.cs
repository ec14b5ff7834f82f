/*
 * The backend's base address; users trim a trailing slash before appending paths.
 */
using System;

namespace TalreLin.AccountServices.Backend
{
    [Serializable]
    public class BackendSettings
    {
        public string host;
    }
}
