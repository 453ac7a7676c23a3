namespace SqlitePasswordRecovery
{
    /// <summary>
    /// The product data that the caller hands to the About box.
    /// </summary>
    public class Product
    {
        public string pd_title { get; set; }
        public string pd_version { get; set; }
        public string pd_support { get; set; }
        public string pd_buyurl { get; set; }
    }
}
