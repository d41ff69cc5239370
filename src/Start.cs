/// <summary>
/// Starts the program by running its Small Basic main routine on an STA thread.
/// </summary>
static class Start {
    [System.STAThread]
    static void Main() => _SmallBasicProgram._Main();
}
