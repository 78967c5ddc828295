/*
 * Provides two static string markers: _safe_true refers to dummy_struct.dummy_string and is not
 * null, while _safe_false is null.
 */
namespace msclr 
{
struct _detail_class
{
    public struct dummy_struct
    {
        public static readonly string dummy_string = "";
    };
    public static string _safe_true = dummy_struct.dummy_string;
    public static string _safe_false = null;
}
} // End of namespace
