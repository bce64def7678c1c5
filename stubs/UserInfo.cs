// Stand-in for the framework's UserInfo: the calling user.
namespace Obdalin.APCommon
{
    public class UserInfo
    {
        public string UserNo { get; set; }
    }
}
