/*
 * Lets code read or replace any implementing table's rows through one List property.
 */
namespace SLGSanGuo.DataClass
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
    /// 数据类接口，
    /// 统一实现可直接的遍历访问功能
    /// </summary>
    public interface IDatas<TData>
    {
        List<TData> List { get; set; }
    }
}
