namespace QuadeRia.Controls
{
    /// <summary>
    /// 前缀类型
    /// </summary>
    public enum PrefixType
    {
        /// <summary>
        /// 不使用前缀
        /// </summary>
        Any,
        /// <summary>
        /// 资金帐号的前缀
        /// </summary>
        AcctIdPrefix,
        /// <summary>
        /// 登记号的前缀
        /// </summary>
        RegIdPrefix,
        /// <summary>
        /// 客户号的前缀
        /// </summary>
        CustIdPrefix,
        /// <summary>
        /// 合约编号的前缀
        /// </summary>
        ContractNum
    }
}
