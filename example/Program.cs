using System;

namespace CyneNix
{
    /// <summary>
    /// Plays the control program: settings from four arguments, then a command each.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            FenlatixOnCueSSComponent component = new FenlatixOnCueSSComponent();
            component.UpdateCommandIsProcessed = () => Console.WriteLine("Command processed");
            component.InitializeSettings(args[0], int.Parse(args[1]), args[2], args[3]);
            for (int i = 4; i < args.Length; i++)
                component.AddCommand(args[i]);
        }
    }
}
