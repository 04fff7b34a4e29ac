namespace DaltaFen.Facet.Shared.Controls
{
    /// <summary>
    /// Possible moves within text field
    /// </summary>
    enum Direction
    {
        Up,
        Down,
        Left,
        Right
    };
}
