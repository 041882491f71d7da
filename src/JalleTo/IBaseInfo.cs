/*
 * Requires each implementing type to expose a readable and writable integer id.
 */
namespace JalleTo
{
	//基础信息接口:用于数据库的存放
	public interface IBaseInfo
	{
		int id { get; set; }
	}
}
