/*
 * Holds GDPR, Wellezo and PIN data plus the external IP; GdprEnabled stays false until enabled
 * GDPR data arrives, and Reset clears the data but keeps ExternalIp.
 */
namespace net.fendenor.ginrummy
{
    public class WellezoModel
    {
        public GdprData gdprData;
        public WellezoData wellezoData;
        public PinData pinData;

        public bool GdprEnabled
        {
            get { return gdprData != null && gdprData.enabled == true; }
        }

        public string ExternalIp { get; set; }

        public void Reset()
        {
            gdprData = null;
            wellezoData = null;
            pinData = null;
        }
    }
}
