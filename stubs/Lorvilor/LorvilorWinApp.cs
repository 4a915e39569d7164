// Plain stand-in for the analysis program (LorvilorM21_0.LorvilorWinApp, driven over COM): it holds
// only what the plug-in calls (newDatabase, fileOpen, saveAs) and does that work on files on this
// machine. A database keeps the command lines of the command files opened into it and is saved as
// a text file. Compiled into ZenviNia.dll beside the interfaces of LorvilorM21_0/InterfaceDefinitions.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace LorvilorM21_0
{
    public interface IFDispatch { }

    public interface IFGroup : IFDispatch { }

    [ComVisible(true)]
    [Guid("3B822520-29D7-11B2-B405-0030CEE9D771")]
    [ClassInterface(ClassInterfaceType.None)]
    public class LorvilorWinApp : IFModeller
    {
        private LorvilorDatabase database;

        public IFDatabase newDatabase(object analysisType, object filename)
        {
            database = new LorvilorDatabase(Convert.ToString(analysisType), Convert.ToString(filename));
            return database;
        }

        // Runs a command file into the current database; without one a new unnamed database is made.
        public void fileOpen(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("Command file not found", filename);
            if (database == null)
                database = new LorvilorDatabase("", "");
            database.Sources.Add(Path.GetFullPath(filename));
            foreach (string line in File.ReadAllLines(filename, Encoding.GetEncoding("Windows-1252")))
            {
                string command = line.Trim();
                if (command.Length > 0 && !command.StartsWith("#"))
                    database.Commands.Add(command);
            }
        }
    }

    public class LorvilorDatabase : IFDatabase
    {
        internal string AnalysisType;
        internal string FileName;
        internal List<string> Sources = new List<string>();
        internal List<string> Commands = new List<string>();

        internal LorvilorDatabase(string analysisType, string fileName)
        {
            AnalysisType = analysisType;
            FileName = fileName;
        }

        public void saveAs(string filename)
        {
            using (StreamWriter writer = new StreamWriter(filename, false, Encoding.GetEncoding("Windows-1252")))
            {
                writer.WriteLine("# Database " + Path.GetFileName(filename) + " analysis " + AnalysisType);
                foreach (string source in Sources)
                    writer.WriteLine("# Read " + source);
                writer.WriteLine("# Commands " + Commands.Count);
                foreach (string command in Commands)
                    writer.WriteLine(command);
            }
            FileName = filename;
        }
    }
}
