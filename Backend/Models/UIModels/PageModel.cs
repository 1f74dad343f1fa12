/*
 * Carries one page of results: ReList holds that page's items, TotalCount the count across all
 * pages.
 */
using System.Collections.Generic;

namespace Models.UIModels
{
    public class PageModel<T>
    {
        // 总记录数
        public int TotalCount { get; set; }

        // 返回的列表数据；使用 List<T> 形式
        public List<T> ReList { get; set; }

    }
}
