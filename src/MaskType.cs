namespace QuadeRia.Controls
{
    /// <summary>
    /// 输入掩码类型
    /// </summary>
    public enum MaskType
    {
        /// <summary>
        /// 任意字符
        /// </summary>
        Any,
        /// <summary>
        /// 字符串
        /// </summary>
        NormalString,
        /// <summary>
        /// 整数、正整数
        /// </summary>
        Integer,
        /// <summary>
        /// 正整数和一个小数(用于货币格式化)
        /// </summary>
        NumberInput,
        /// <summary>
        /// 小数、正小数
        /// </summary>
        Decimal,
        /// <summary>
        /// 整数、负整数
        /// </summary>
        SignInteger,
        /// <summary>
        /// 正负小数
        /// </summary>
        SignDecimal,
        /// <summary>
        /// 时间格式
        /// </summary>
        TimeH24MM,
        /// <summary>
        /// 股票代码
        /// </summary>
        StockCode,
        /// <summary>
        /// 正则表达式
        /// </summary>
        Regex,
        /// <summary>
        /// 电话号码
        /// </summary>
        TelephoneNumber
    }
}
