/*
 * Holds five public static, non-readonly string fields of numeric text; the class has no logic.
 */
namespace TorreLor.Client.Common
{
    public class ServiceQQ
    {

        public static string kefuqq = "100000001";
        public static string beijingqq = "100000002";
        public static string shanghaiqq = "100000003";
        public static string shenzhenqq = "100000004";
        public static string rongyituwenqq = "100000005";
       
    }
}
