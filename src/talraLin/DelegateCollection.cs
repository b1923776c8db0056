namespace talraLin
{
	/// <summary>
	/// Receives only the new checked state, with no sender.
	/// </summary>
	public delegate void CheckBoxClickedHandler(bool state);

    /// <summary>
    /// 折叠条折叠事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CollapsedEventHandler(object sender, CollapsedEventArgs e);

    /// <summary>
    /// 折叠条折叠事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void CollapsingEventHandler(object sender, CollapsingEventArgs e);
    
    /// <summary>
    /// 定义用于控件中背景的渐变方式 
    /// </summary>
    public enum ColorStyle
    {
        /// <summary>
        /// 颜色的单一背景色 
        /// </summary>
        Solid,
        /// <summary>
        /// 颜色的水平渐变 
        /// </summary>
        HorizontalGradient,
        /// <summary>
        /// 颜色的垂直渐变 
        /// </summary>
        VerticalGradient,
        /// <summary>
        /// 颜色的前向对角渐变 
        /// </summary>
        ForwardDiagonalGradient,
        /// <summary>
        /// 颜色的后向对角渐变 
        /// </summary>
        BackwardDiagonalGradient
    }

    /// <summary>
    /// 折叠条展开事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ExpandedEventHandler(object sender, ExpandedEventArgs e);

    /// <summary>
    /// 折叠条展开事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ExpandingEventHandler(object sender, ExpandingEventArgs e);    

    /// <summary>
    /// TreeList样式 模式
    /// </summary>
    public enum TreeMode
    {
        /// <summary>
        /// 父子节点 以唯一ID映射
        /// </summary>
        ParentChildKey,
        /// <summary>
        /// 以编码结构映射
        /// </summary>
        Code,
    }

    /// <summary>
    /// Raised after a user adds a node to the tree list.
    /// </summary>
    public delegate void UserAddedNodeEventHandler(object sender, UserAddedNodeEventArgs e);

    /// <summary>
    /// Raised before a user adds a node to the tree list.
    /// </summary>
    public delegate void UserAddingNodeEventHandler(object sender, UserAddingNodeEventArgs e);

    /// <summary>
    /// Raised after a user deletes a node; it passes only the sender and no event data.
    /// </summary>
    public delegate void UserDeletedNodeEventHandler(object sender);

    /// <summary>
    /// Raised before a user deletes a node to the tree list.
    /// </summary>
    public delegate void UserDeletingNodeEventHandler(object sender, UserDeletingNodeEventArgs e);

    /// <summary>
    /// 有效性规则
    /// </summary>
    public enum ValidateTypes
    {
        /// <summary>
        /// 不验证
        /// </summary>
        None,
        /// <summary>
        /// 不能为空(NULL)
        /// </summary>
        MustNotEmpty,
        /// <summary>
        /// 必须大于零
        /// </summary>
        MustRightZero,
        /// <summary>
        /// 必须大于等于零
        /// </summary>
        MustRightOrEqualZero,
        /// <summary>
        /// 不能为零
        /// </summary>
        MustNotEqualZero,
        /// <summary>
        /// 正则表达式验证
        /// </summary>
        Regex
    }


}
