using System.Web;


namespace Bratevik.WebApi.SpendData
{
    /// <summary>
    /// When a proxy is set it is returned to every caller on every thread until ResetSpendProxy,
    /// and the key, membership and site arguments are ignored.
    /// </summary>
    public static class SpendDataProxyFactory
    {
        #region Private Mock Variables
        private static SpendDataProxy mockSpendProxy;
       
        #endregion

        #region Public Mock Methods
        /// <summary>
        /// Sets the spend proxy.
        /// </summary>
        /// <param name="spendProxy">The spend proxy.</param>
        public static void SetSpendProxy(SpendDataProxy spendProxy)
        {
            mockSpendProxy = spendProxy;
        }

        /// <summary>
        /// Resets the spend proxy.
        /// </summary>
        public static void ResetSpendProxy()
        {
            mockSpendProxy = null;
        }
        #endregion

        /// <summary>
        /// Initialize the spend data Proxy
        /// </summary>
        public static SpendDataProxy GetSpendProxy(string apiKey, string membershipId, string encryptedSiteId)
        {

            // A non-null override wins over creating a new proxy.
            if (mockSpendProxy != null)
            {
                return mockSpendProxy;
            }
            else
                return new SpendDataProxy(apiKey, membershipId, encryptedSiteId);
        }
    }
}
