using NUnit.Framework; using System;
namespace MaxBlox.Tests { [TestFixture] public class CfgProbe { [Test] public void P() {
 Console.WriteLine("cs=" + System.Configuration.ConfigurationManager.ConnectionStrings.Count);
 try { Console.WriteLine(new HDDatabase().GetColumnValue("select count(*) from sy_usr")); } catch (Exception e) { Console.WriteLine("EXC " + e); }
 Console.WriteLine("cs=" + System.Configuration.ConfigurationManager.ConnectionStrings.Count + " " + (System.Configuration.ConfigurationManager.ConnectionStrings["MaxBlox"] == null));
} } }
