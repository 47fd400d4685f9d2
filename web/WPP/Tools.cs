namespace WPP
{
    /// <summary>
    /// Helpers for text that is put into SQL strings.
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Doubles single quotes so the text can stand inside a quoted SQL literal.
        /// </summary>
        public static void RefineSql(ref string strSql)
        {
            strSql = strSql.Replace("'", "''");
        }
    }
}
