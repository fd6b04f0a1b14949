/*
 * Feature flag state: an Enabled switch with On and Off factory methods, and a generic subclass
 * that adds a typed Data payload to the flag.
 */
namespace BraraRen.DTO.Feature
{
    public class FeatureInfo
    {
        public bool Enabled { get; set; }

        public static FeatureInfo On()
        {
            return new FeatureInfo { Enabled = true };
        }

        public static FeatureInfo Off()
        {
            return new FeatureInfo { Enabled = false };
        }
    }

    public class FeatureInfo<TFeatureData> :
        FeatureInfo
    {
        public TFeatureData Data { get; set; }
    }
}
