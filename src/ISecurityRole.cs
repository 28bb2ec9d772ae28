namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// 安全角色, 由调用方传入
    /// </summary>
    public interface ISecurityRole
    {
    }
}
