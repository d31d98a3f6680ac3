using System;

namespace vspainter
{
    static class Program
    {
        // Shows the painter and runs its frame until the window is closed.
        [STAThread]
        static void Main()
        {
            Form1 form = new Form1();
            form.Show();
            while (form.i_exit == 0)
            {
                form.Show_Frame();
            }
        }
    }
}
