// Stand-in for the person holding the phone: starts the app and reads what they do from the keyboard, one command a line, printing the screen after each.
using System;

namespace Phone
{
    static class Program
    {
        const string Help = "commands: show | tap NAME|TEXT | type NAME TEXT | toggle NAME | pick NAME INDEX | select NAME INDEX | scroll NAME [up] | pinch NAME SCALE | menu INDEX | back | answer yes|no"
            + " | scan TEXT | push key=value ... | token TEXT | quit";

        static void Main()
        {
            Handset phone = Handset.Start();
            Console.WriteLine(phone.Screen);
            string line;
            while (!phone.Ended && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    Console.WriteLine(phone.Do(line));
                }
                catch (PhoneException exception)
                {
                    Console.WriteLine($"?? {exception.Message}\n{Help}");
                }
            }
            phone.Quit();
        }
    }
}
