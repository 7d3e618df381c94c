namespace DRARITIA
{
    /// <summary>
    /// Only PersonId can be read; the other properties are setter-only and exist for
    /// deserialization.
    /// </summary>
    public class User
    {
        private int personId;
        private string selvinixId;
        private string personName;
        private string email;
        private string roleId;
        private string roleName;
        private string username;
        private int regionId;
        private string regionName;
        private int mercadoId;
        private string mercadoName;
        private bool activeFlag;
        /// <summary>
        /// The service calls treat a value of zero or less as no user and drop the userId filter.
        /// </summary>
        public int PersonId
        {
            get { return personId; }
            set { personId = value; }
        }
        public string SelvinixId
        {
            set { selvinixId = value; }
        }
        public string PersonName
        {
            set { personName = value; }
        }
        public string Email
        {
            set { email = value; }
        }
        public string RoleId
        {
            set { roleId = value; }
        }
        public string RoleName
        {
            set { roleName = value; }
        }
        public string Username
        {
            set { username = value; }
        }
        public int RegionId
        {
            set { regionId = value; }
        }
        public string RegionName
        {
            set { regionName = value; }
        }
        public int MercadoId
        {
            set { mercadoId = value; }
        }
        public string MercadoName
        {
            set { mercadoName = value; }
        }
        public bool ActiveFlag
        {
            set { activeFlag = value; }
        }
    }
}
