/*
 * Reads comma-separated orientation lines from a serial port and applies them as this object's
 * local Euler angles. Start picks a port, opens it at 9600 baud and starts a background thread.
 * That thread blocks on ReadLine and pushes each line into a shared synchronized queue. Update
 * drains the queue every frame, keeping only the newest line. Space re-zeroes the pose and Escape
 * quits.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO.Ports;
using System.Threading;
using System.Globalization;
using UnityEngine.UI;

public class Tracker : MonoBehaviour {

    public Text statusMessage;

    private SerialPort stream;
    private Queue receiveQueue;

    private Thread thread;

    private string comport = "COM1";
    // Use this for initialization
    void Start () {

        string[] args = Environment.GetCommandLineArgs();
        // args[0] is the executable path, so a port name can only come from the first argument
        // after it, and an argument starting with "-" is taken as a flag instead.
        if (args.Length > 1 && !args[1].StartsWith("-"))
        {
            comport = args[1];
        }
        else
        {
            // Find first serial port
            string[] allPorts = SerialPort.GetPortNames();
            if (allPorts.Length > 0)
            {
                comport = allPorts[0];
            }
            else
            {
                statusMessage.text = "No COM port found!";
                // Returning here leaves receiveQueue null, which Update checks before draining.
                return;
            }
        }

        // The queue is synchronized because the receive thread enqueues while Update dequeues on
        // the main thread.
        receiveQueue = Queue.Synchronized(new Queue());

        try {
            stream = new SerialPort(comport, 9600, Parity.None, 8, StopBits.One);
            Debug.Log("Serial port created");
            stream.Open();
            Debug.Log("Serial port opened");
            stream.NewLine = "\n";
            thread = new Thread(ReceiveData);
            thread.Start();
            statusMessage.text = "Ready for input on " + comport;
            Debug.Log("Ready for input on " + comport);
        }
        catch
        {
            statusMessage.text = "Error opening serial port " + comport;
        }
    }

    // Called when the user exits the game
    void OnApplicationQuit()
    {
        if (stream != null)
        {
            stream.Close();
        }
    }

    void ReceiveData()
    {
        Debug.Log("ReceiveData() thread started");
        while (true)
        {
            string rawData = stream.ReadLine();
            receiveQueue.Enqueue(rawData);
        }
    }
	
    // Runs once every frame
	void Update () {

        string data = null;
        // All but the latest line are discarded, so readings never fall behind.
        while (receiveQueue != null && receiveQueue.Count > 0)
        {
            data = (string) receiveQueue.Dequeue();
        }
        if (data != null)
        {
            // For example "10.5,-3,90" gives angles (10.5, -3, 90). Extra fields are ignored,
            // while fewer than three fields or a non-number makes the parse throw and shows the
            // format message.
            String[] orientationdata = data.Split(',');
            try
            {
                transform.localEulerAngles = new Vector3(float.Parse(orientationdata[0], CultureInfo.InvariantCulture), //x
                                                     float.Parse(orientationdata[1], CultureInfo.InvariantCulture), //y
                                                     float.Parse(orientationdata[2], CultureInfo.InvariantCulture)); //z

                    statusMessage.text = "data received";
            }
            catch
            {
                statusMessage.text = "data format incorrect!";
            }
        }

        if (Input.GetKeyDown("space"))
        {
            // The parent gets the inverse of the current local rotation, so the combined rotation
            // becomes identity and the present pose reads as neutral.
            transform.parent.rotation = Quaternion.Inverse(transform.localRotation);
        }
        if (Input.GetKeyDown("escape"))
        {
            Application.Quit();
        }
    }
}
