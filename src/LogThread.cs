using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Writes log messages to &lt;persistentDataPath&gt;/Logs/log_&lt;date&gt;.txt on a background thread,
/// so logging never waits for the disk on the main thread.
/// </summary>
public class LogThread
{
	public const string LogsFolder = "Logs";

	protected readonly Queue<string> queue = new Queue<string>();
	protected readonly object queueLock = new object();
	protected readonly object writeLock = new object();
	protected readonly AutoResetEvent itemAdded = new AutoResetEvent(false);

	protected Thread thread = null;
	protected StreamWriter writer = null;
	protected volatile bool running = false;

	public string LogFilePath { get; private set; }

	public bool IsLogging
	{
		get { return running; }
	}

	/// <summary>
	/// Opens today's file for appending and starts the writer thread; false when the file cannot be
	/// opened.
	/// </summary>
	public bool StartLogging()
	{
		if (running)
		{
			return true;
		}
		try
		{
			string folder = Path.Combine(Application.persistentDataPath, LogsFolder);
			Directory.CreateDirectory(folder);
			LogFilePath = Path.Combine(folder, "log_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
			FileStream stream = new FileStream(LogFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
			writer = new StreamWriter(stream, new UTF8Encoding(false));
		}
		catch (Exception ex)
		{
			Console.Error.WriteLine("Log file cannot be opened: " + ex.Message);
			writer = null;
			return false;
		}
		running = true;
		thread = new Thread(Run);
		thread.IsBackground = true;
		thread.Name = "LogThread";
		thread.Start();
		Enqueue("---- Logging started " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ----");
		return true;
	}

	/// <summary>
	/// Queues one message; the stack trace is kept for everything but plain logs.
	/// </summary>
	public void AddLogItem(string condition, string stackTrace, LogType type)
	{
		if (!running)
		{
			return;
		}
		StringBuilder line = new StringBuilder();
		line.Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append(" [").Append(type.ToString()).Append("] ").Append(condition);
		if (type != LogType.Log && !string.IsNullOrEmpty(stackTrace))
		{
			line.Append(Environment.NewLine).Append(stackTrace.TrimEnd());
		}
		Enqueue(line.ToString());
	}

	/// <summary>
	/// Writes everything queued so far before returning.
	/// </summary>
	public void Flush()
	{
		if (running)
		{
			WriteQueued();
		}
	}

	/// <summary>
	/// Writes what is left, stops the thread and closes the file.
	/// </summary>
	public void StopLogging()
	{
		if (!running)
		{
			return;
		}
		Enqueue("---- Logging stopped ----");
		running = false;
		itemAdded.Set();
		thread.Join(2000);
		lock (writeLock)
		{
			WriteQueuedLocked();
			writer.Dispose();
			writer = null;
		}
		thread = null;
	}

	protected void Enqueue(string line)
	{
		lock (queueLock)
		{
			queue.Enqueue(line);
		}
		itemAdded.Set();
	}

	private void Run()
	{
		while (running)
		{
			itemAdded.WaitOne(500);
			WriteQueued();
		}
	}

	protected void WriteQueued()
	{
		lock (writeLock)
		{
			WriteQueuedLocked();
		}
	}

	private void WriteQueuedLocked()
	{
		if (writer == null)
		{
			return;
		}
		try
		{
			while (true)
			{
				string line;
				lock (queueLock)
				{
					if (queue.Count == 0)
					{
						break;
					}
					line = queue.Dequeue();
				}
				writer.WriteLine(line);
			}
			writer.Flush();
		}
		catch (IOException ex)
		{
			// A full or removed disk must not take the game down with the writer thread.
			Console.Error.WriteLine("Log file write failed: " + ex.Message);
		}
	}
}
