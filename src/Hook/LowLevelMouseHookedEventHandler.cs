namespace BELMENIA.Hook
{
    /// <summary>
    /// マウスフックのイベントハンドラ
    /// </summary>
    /// <param name="e">イベントデータ</param>
    public delegate void LowLevelMouseHookedEventHandler(LowLevelMouseHookedEventArgs e);
}
