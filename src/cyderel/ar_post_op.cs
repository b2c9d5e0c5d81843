using System;
using UnityEngine;

namespace cyderel
{
    /// <summary>
    /// 打开/关闭 AR 发布面板
    /// </summary>
    public class ar_post_op : MonoBehaviour
    {
        public static void active()
        {
            throw new NotImplementedException("Publish an AR project (job 22)");
        }

        public static void inactive()
        {
            throw new NotImplementedException("Publish an AR project (job 22)");
        }
    }
}
