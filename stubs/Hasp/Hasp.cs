// Stand-in for the Aladdin.HASP licence-key API (the vendor's HASP .NET wrapper). There is no
// licence device here: every login is refused. Only the members HaspLockDll calls.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        // 找不到授权锁
        HaspNotFound = 7,
        SystemError = 500
    }

    public class HaspFeature
    {
        public int FeatureId { get; private set; }

        public static HaspFeature FromFeature(int feature)
        {
            return new HaspFeature { FeatureId = feature };
        }
    }

    public class Hasp
    {
        private HaspFeature m_Feature;

        public Hasp(HaspFeature feature)
        {
            m_Feature = feature;
        }

        // 没有授权锁: 总是拒绝
        public HaspStatus Login(string vendorCode, string scope)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.HaspNotFound;
        }
    }
}
