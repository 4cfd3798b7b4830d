// Stand-in for the devices that RS232 talks to (Arduino colour sensor, HP 6612 supply, CW tester):
// not the devices, only a plain answerer of the commands RS232 sends. socat joins its standard
// input and output to a pseudo-terminal; each command it receives goes to standard error, a line
// each.
using System;
using System.IO;
using System.Text;


public class Device
{

    static bool outputOn;
    static string volt = "0";
    static bool cwMeas;

    public static void Main(string[] args)
    {
        Stream input = Console.OpenStandardInput();
        StringBuilder command = new StringBuilder();
        int c;
        while ((c = input.ReadByte()) >= 0)
        {
            // A command ends at a line end or at ';'; COLOR comes with no line end at all.
            if (c == '\n' || c == '\r' || c == ';')
            {
                Answer(command.ToString().Trim());
                command.Clear();
            }
            else
            {
                command.Append((char)c);
                if (command.ToString() == "COLOR")
                {
                    Answer("COLOR");
                    command.Clear();
                }
            }
        }
        // At the end of the input, what came without a line end is a command too.
        Answer(command.ToString().Trim());
    }

    static void Answer(string command)
    {
        if (command.Length == 0)
        {
            return;
        }
        Console.Error.WriteLine(command);

        if (command == "COLOR")
        {
            Console.Write("color\n120\n64\n32\n");
        }
        else if (command == "OUTPUT ON")
        {
            outputOn = true;
        }
        else if (command.StartsWith("VOLT "))
        {
            volt = command.Substring(5).Trim();
        }
        else if (command == "MEAS VOLT?" && outputOn)
        {
            Console.Write(volt + "\n");
        }
        else if (command == "OPMD CWMEAS")
        {
            cwMeas = true;
        }
        else if (command == "CWRESULT FREQOFF" && cwMeas)
        {
            Console.Write("-12.5\n");
        }
    }
}
