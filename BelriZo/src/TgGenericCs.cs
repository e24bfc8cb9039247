//StairsTool.cs 引用的命名空间, 本部件不用其中内容
namespace TgGenericCs
{
}
