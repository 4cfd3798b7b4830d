/*
 * Sends one command from the command line to a serial device at 9600 baud, 8 data bits, no parity
 * and one stop bit, then prints what comes back. Main writes each argument as its own line to
 * RScommand.txt, then reads that file back, taking the first line as the port name and the second
 * as the command. Once the port is open, a background thread running Read waits for a reply line
 * while Main writes the command. The process ends through Environment.Exit from either thread:
 * code 0 for a sent power-supply setting or a reply, and code 1 for usage errors, a bad port name
 * or no reply.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.IO;


public class PortChat
{

    /// <summary>
    /// Shared with the reader thread, which is why it is volatile. It is set true once the port
    /// opens and set false only in the "?" branch, just before that branch exits.
    /// </summary>
    private static volatile bool _continue;
    /// <summary>
    /// Main opens this port before readThread starts. Main then writes to it, while Read reads from
    /// it and closes it.
    /// </summary>
    static SerialPort mySerialPort;
   
    public static void Main(string[] args)
    {

        StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;
        Thread readThread = new Thread(Read);
     
        string copyFile = ".\\RScommand.txt";
        // Console output is redirected into this file so each argument becomes one line. For
        // example, RS232.exe COM8 "VOLT 12;CURR 1.5" gives the lines COM8 and VOLT 12;CURR 1.5.
        FileStream LogStream = new FileStream(copyFile, FileMode.Create);

        TextWriter oldOut = Console.Out;
        StreamWriter sw = new StreamWriter(LogStream);
        Console.SetOut(sw);
        
        for (int i = 0; i < args.Length; i++)
        {
            // The format uses only {1}, so just args[i] is written.
            Console.WriteLine("{1}", i, args[i]);
            Thread.Sleep(100);
        }

        // Closing the writer also closes LogStream, which lets the file be opened again below.
        Console.SetOut(oldOut);
        sw.Close();

        Thread.Sleep(600);

     
        using (var fsSource = File.Open(copyFile, FileMode.Open))
        using (var sr = new StreamReader(fsSource))
        {
            // Each pass reads three lines: port, command and a third line. readThread is started
            // on the first pass.
            for (int i = 0; i < 3; ++i)
            {
                string RS232 = sr.ReadLine();
                string Command = sr.ReadLine();
                string Setdata = sr.ReadLine();

                // With no arguments, or a port and no command, a ReadLine returns null and the tool
                // prints usage and quits.
                if (RS232 == null || Command == null)
                {
                    System.Console.WriteLine("*****Please after RS232.exe add command: ");
                    System.Console.WriteLine("*****sample:reand from Arduino            RS232.exe COM8 COLOR ");
                    System.Console.WriteLine("*****sample: set HP6612            RS232.exe COM8  \"VOLT 12;CURR 1.5 \" ");
                     Thread.Sleep(200);
                     Environment.Exit(1);
                }



                // The check is case-sensitive, so a port named com8 takes the error branch.
                if (RS232.Contains("COM") == true)
                {
                    mySerialPort = new SerialPort(RS232);
                    mySerialPort.BaudRate = 9600;
                    mySerialPort.Parity = Parity.None;
                    mySerialPort.StopBits = StopBits.One;
                    mySerialPort.DataBits = 8;
                    mySerialPort.Handshake = Handshake.None;
                    mySerialPort.RtsEnable = true;
                    mySerialPort.ReadTimeout = 500;
                    mySerialPort.WriteTimeout = 500;
                    mySerialPort.Open();
                    _continue = true;
                    readThread.Start();


                }
                else
                {
                    Console.WriteLine("******* Your COM set is Wrong:Please set right COM number********* ");
                    Environment.Exit(1);
                }


                // Runs until a branch exits or Read calls Environment.Exit, which ends Main as
                // well.
                while (_continue)
                {

                    if (stringComparer.Equals("?", Command))
                    {
                        System.Console.WriteLine("Please after exe add command: RS232.exe COLOR");
                        System.Console.WriteLine("*****sample:reand from Arduino            RS232.exe COM8 COLOR ");
                        System.Console.WriteLine("*****sample: set HP6612            RS232.exe COM8  \"VOLT 12;CURR 1.5 \" ");
                        System.Console.WriteLine("GOOD LUCK");
                        Thread.Sleep(200);
                        _continue = false;
                        Environment.Exit(1);

                    }
                    else
                    {
                        // Turns the output on, sends the setting, asks for the measured voltage,
                        // and exits with code 0 without waiting for a reply.
                        if ((Command.Contains("VOLT") == true) || (Command.Contains("CURR") == true))
                        {

                            mySerialPort.WriteLine("OUTPUT ON");
                            Thread.Sleep(200);
                            mySerialPort.WriteLine(Command);
                            mySerialPort.WriteLine("MEAS VOLT?");
                            System.Console.WriteLine("*******HP 6612 set done**********");
                             Environment.Exit(0);

                        }
                        else if ((Command.Contains("CWMEAS") == true) || (Command.Contains("CWRESULT") == true))
                        {
                            // This branch does not exit, so its writes repeat every 400 ms until
                            // Read ends the process.
                            mySerialPort.WriteLine("OPMD CWMEAS");
                            Thread.Sleep(200);
                            mySerialPort.WriteLine(Command);
                            Thread.Sleep(200);
                            mySerialPort.WriteLine("CWRESULT FREQOFF");
                        }
                        else
                        {
                            // Write adds no newline here, and the command is resent every 500 ms
                            // until Read ends the process.
                            mySerialPort.Write(Command);
                            Thread.Sleep(500);

                        }
                    
                    }
                   
                }

            }
            readThread.Join();

            mySerialPort.Close();
        }

    }
    
    public static void Read()
    {
        string getoffset;
        try
        {
            // Waits up to ReadTimeout (500 ms) for one line. A timeout becomes null, which leads
            // to the no-reply exit.
            getoffset = mySerialPort.ReadLine();
        }
        catch (TimeoutException)
        {
            getoffset = null;
        }
        System.Console.WriteLine("Read_offset={1}", 0, getoffset);

        if (getoffset == null){
			
            System.Console.WriteLine("*****No return back from RS232 Device ********");
            System.Console.WriteLine("*****Please check your device and connection *****");
            System.Console.WriteLine("*****Good Luck*****");
            Thread.Sleep(200);
            Environment.Exit(1);
        }
        
        // The test is case-sensitive. A reply containing color is followed by three more lines,
        // each of which is printed.
        if (getoffset.Contains("color") == true)
        {
           
                for (int i = 1; i < 4; i++)
                {
                    string getcolor = mySerialPort.ReadLine();
                    
                    System.Console.WriteLine("Return_value={1}", i, getcolor);
                    Thread.Sleep(200);
                }
                
            System.Console.WriteLine("############## Connection is GOOD #############");
            mySerialPort.Close();
            Environment.Exit(0);
        }
        else
        {
           
            // Any other reply counts as a good connection.
            Thread.Sleep(400);
            System.Console.WriteLine("############## Connection is GOOD #############");
            mySerialPort.Close();
            Environment.Exit(0);
        }




    }

    public static void Check()
    {

    }

    private Thread readThread = new Thread(Read);

}
