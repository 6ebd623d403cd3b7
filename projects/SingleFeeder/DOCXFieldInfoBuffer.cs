/*
 * Wraps one DOCXFieldInfo and answers two questions about its field code: whether it is a REF or
 * PAGEREF reference field, and whether it matches a given code, optionally skipping fields whose
 * output is already done.
 */
namespace SingleFeeder
{
    public class DOCXFieldInfoBuffer
    {
        public DOCXFieldInfo FieldInfo { get; set; }

        public bool IsRefInfo
        {
            get { 
                return FieldInfo != null && IsRefFieldCode(FieldInfo.Code); }
        }

        public static bool IsRefFieldCode(DOCXFieldCodeNames code)
        {
            return code == DOCXFieldCodeNames.REF || code == DOCXFieldCodeNames.PAGEREF;
        }

        public bool MatchesCode(DOCXFieldCodeNames code, bool ignoreOutputDone)
        {
            return FieldInfo.Code == code && (ignoreOutputDone || !FieldInfo.OutputDone);
        }
    }
}
