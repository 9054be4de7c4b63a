/*
 * Maps a standard table name to its fixed ten-digit feature code through a switch on the name.
 */
namespace UpdateVCT
{
    /// <summary>
    /// 要素代码（YSDM）工具
    /// </summary>
    public static class YSDMUtil
    {
        /// <summary>
        /// 标准表名对应的要素代码，GX与GXGC两种表同码；未知表为空串
        /// </summary>
        public static string Tab2YSDM(string table)
        {
            string sName = table;
            // GXGC is tested before GX because it also ends in GX: DLTBGXGC must lose four letters
            // to reach DLTB, whereas testing GX first would leave DLTBGX, which has no case.
            if (sName.EndsWith("GXGC"))
            {
                sName = sName.Substring(0, sName.Length - 4);
            }
            else if (sName.EndsWith("GX"))
            {
                sName = sName.Substring(0, sName.Length - 2);
            }
            // The match is case-sensitive, so a lower-case name gives an empty string; a null
            // table throws at EndsWith.
            switch (sName)
            {
                case "XZQ":
                    return "1000600100";
                case "XZQJX":
                    return "1000600200";
                case "DLTB":
                    return "2001010100";
                case "DLJX":
                    return "2001040000";
                case "ZD":
                    return "2006010100";
                case "JZX":
                    return "2006020100";
                case "XZDW":
                    return "2001020100";
                case "LXDW":
                    return "2001030100";
                case "DGX":
                    return "1000710000";
                case "ZJ":
                    return "2001019000";
                default:
                    return string.Empty;
            }
        }
    }
}
