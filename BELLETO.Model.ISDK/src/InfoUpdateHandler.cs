namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 信息更新事件处理委托
    /// </summary>
    public delegate void InfoUpdateHandler(object sender, InfoUpdateEventArgs e);
}
