/*
 * Carries a user record: person id and name, SelvinixId, email, username, role, region and market
 * as both id and name, and an active flag. Each member is a get/set property over a private field,
 * so Newtonsoft binds JSON members by property name and leaves absent ones at their defaults.
 */
namespace DRARITIA
{
    /// <summary>
    /// A user as the service sends it (the signed-in user or a rep).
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
        /// Several DRARITIAService requests add a user id query only when this is above zero, so 0
        /// means no user filter.
        /// </summary>
        public int PersonId
        {
            get { return personId; }
            set { personId = value; }
        }
        public string SelvinixId
        {
            get { return selvinixId; }
            set { selvinixId = value; }
        }
        public string PersonName
        {
            get { return personName; }
            set { personName = value; }
        }
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        /// <summary>
        /// RoleId is a string, while RegionId and MercadoId are ints.
        /// </summary>
        public string RoleId
        {
            get { return roleId; }
            set { roleId = value; }
        }
        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }
        public string Username
        {
            get { return username; }
            set { username = value; }
        }
        public int RegionId
        {
            get { return regionId; }
            set { regionId = value; }
        }
        public string RegionName
        {
            get { return regionName; }
            set { regionName = value; }
        }
        public int MercadoId
        {
            get { return mercadoId; }
            set { mercadoId = value; }
        }
        public string MercadoName
        {
            get { return mercadoName; }
            set { mercadoName = value; }
        }
        /// <summary>
        /// Defaults to false when the JSON has no ActiveFlag member.
        /// </summary>
        public bool ActiveFlag
        {
            get { return activeFlag; }
            set { activeFlag = value; }
        }
    }
}
