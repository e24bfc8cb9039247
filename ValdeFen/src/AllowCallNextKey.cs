/*
 * Decides whether a key is allowed by looking it up in a list that works as an allow list or, when
 * BlackList is set, as a block list. AlwaysAllow bypasses the list entirely.
 */
namespace ValdeFen;

using System.Collections.Generic;
using System.Windows.Forms;

public class AllowCallNextKey
{
    public bool AlwaysAllow
    {
        get { return m_bAlwaysAllow; }
        set { m_bAlwaysAllow = value; }
    }

    public bool BlackList
    {
        get { return m_bBlackList; }
        set { m_bBlackList = value; }
    }

    /// <summary>
    /// AlwaysAllow is checked first. A listed key is allowed only when BlackList is false, and an
    /// unlisted key only when it is true.
    /// </summary>
    public bool IsKeyAllow(Key VK)
    {
        if (m_bAlwaysAllow)
        {
            return true;
        }
        // 存在
        if (m_listVK.IndexOf(VK) != -1)
        {
            if (m_bBlackList)   // 黑名单，反向不允许
            {
                return false;
            }
            return true;
        }

        // 不存在

        // 因为是黑名单，所以不存在为允许
        if (m_bBlackList)
        {
            return true;
        }

        // 不是黑名单，不存在为不允许
        return false;
    }

    public void AddVK(params Key[] VKs)
    {
        for (int i = 0; i < VKs.Length; ++i)
        {
            m_listVK.Add(VKs[i]);
        }
    }

    public void RemoveVK(params Key[] VKs)
    {
        for (int i = 0; i < VKs.Length; ++i)
        {
            // List.Remove drops only the first match, so a key added twice through AddVK stays
            // listed after one removal.
            m_listVK.Remove(VKs[i]);
        }
    }

    private List<Key> m_listVK = new List<Key>();

    private bool m_bAlwaysAllow;    // 总是允许

    private bool m_bBlackList;  // 语义为黑名单属性
}
