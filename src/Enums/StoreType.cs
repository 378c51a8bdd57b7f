/*
 * Storage kinds with explicit numeric values, so integer casts map to known members.
 */
namespace TorreLor.Client.Enums
{
    public enum StoreType
    {
        lenovo=0,//联想nas存储
        oss=1//阿里云oss存储
    }
}
