/*
 * Holds a key, an image and a condition string as one serializable record, with display names and
 * descriptions for property-grid editing. The three-argument constructor stores its values only
 * when all three are present.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace talraLin
{
    [Serializable()]
    public class SortImage
    {
        #region 图片信息
        [DisplayName("图片关键字"), Description("设置图片关键字，必须为唯一值")]
        public string Key
        {
            set { _key = value; }
            get { return _key; }
        }

        [DisplayName("分类图片"), Description("设置图片")]
        public Image Image
        {
            set { _image = value; }
            get { return _image; }
        }

        [Description("设置图片的分类条件，可使用一般运算符"), DisplayName("分类条件")]
        public string Condition
        {
            set { _condition = value; }
            get { return _condition; }
        }

        string _key = "";
        Image _image = null;
        string _condition = "";
        #endregion



        #region 构造函数

        public SortImage()
        {

        }

        public SortImage(string key, Image img, string condition)
        {
            // If any argument is null or empty, the constructor returns without error and leaves
            // all three fields at their defaults: two empty strings and a null image.
            if (string.IsNullOrEmpty(key) ||
                string.IsNullOrEmpty(condition) ||
                img == null)
                return;
            _key = key;
            _image = img;
            _condition = condition;
        }
        #endregion

    }
}
