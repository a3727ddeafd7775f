using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using App_Galmetra;
using AVVID;
using AVVID.AXL;
using AVVID.CallManager;
using AVVID.PhoneControl;
using AVVID.Utils;
using AVVID.XML;
using Shared.DataStructures;
using Shared.DB;
using Shared.Logging;
using Xunit;
using static Tests.PhoneStandIn;
using Endpoint = AVVID.EndpointControl;

namespace Tests
{
	/// <summary>
	/// The phone stand-in (scripts/env start_phone): what it was sent, newest last.
	/// </summary>
	static class PhoneStandIn
	{
		/// <summary>
		/// Host and port only, without a scheme, because the libraries take a phone's address in
		/// that form.
		/// </summary>
		public const string Address = "127.0.0.1:8060";
		public const string User = CMSetup.MELDALOR_PHONE_USER, Password = CMSetup.MELDALOR_PHONE_PASSWORD;
		/// <summary>
		/// Passed to the library calls and to results.join as their time span.
		/// </summary>
		public static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

		/// <summary>
		/// The request whose content holds marker, waiting up to 5 seconds for it.
		/// </summary>
		public static XElement sent(string marker)
		{
			// Reads the record up to 51 times, 100 ms apart, about 5 seconds in all. After the
			// last try it returns null rather than throwing.
			for (int i = 0; ; i++)
			{
				// LastOrDefault picks the newest match. e.Value holds all of the element's text,
				// so the marker may sit anywhere in the request.
				XElement request = XDocument.Parse(new WebClient().DownloadString("http://" + Address + "/sent")).Root.Elements().LastOrDefault(e => e.Value.Contains(marker));
				if (request != null || i == 50)
				{
					return request;
				}
				Thread.Sleep(100);
			}
		}

		public static string text(string marker)
		{
			// Builds the XML of a text object whose body is the marker, which is the content that
			// most tests post.
			return IPPhoneText.CreateText(IPPhoneClientType.Cisco, "Notice", "", marker).toXML();
		}
	}

	public class PhoneControlTests
	{
		[Fact]
		public void PostedObjectReachesThePhoneAndItsErrorsAreReported()
		{
			string marker = Guid.NewGuid().ToString();
			Assert.Contains("<ResponseItem Status=\"0\" Data=\"Success\"", PhoneExecute.postXML(IPPhoneClientType.Cisco, Address, text(marker), User, Password, Wait, 1));
			Assert.Equal(text(marker), sent(marker).Value);
			Assert.Equal("/CGI/Execute", (string)sent(marker).Attribute("path"));
			// Another client type posts to its own path, which the next assert checks.
			PhoneExecute.postXML(IPPhoneClientType.Shoretel, Address, "<push>" + marker + "</push>", User, Password, Wait, 1);
			Assert.Equal("/push", (string)sent(marker).Attribute("path"));
			// The phone refuses another user (CiscoIPPhoneError 4): thrown without results, counted with them.
			Exception e = Assert.Throws<Exception>(() => new PostXMLCommand(IPPhoneClientType.Cisco, Address, text(marker), User, "wrong", Wait, 1, null).syncSend());
			// syncSend wraps the phone's error, so the text is on InnerException and starts with
			// "IpPhoneError:".
			Assert.StartsWith("IpPhoneError: <CiscoIPPhoneError Number=\"4\"", e.InnerException.Message);
			AsyncResults results = new AsyncResults();
			// Two commands share one AsyncResults. The first succeeds; the second, sent after a
			// delay of 100 with a wrong password, fails. join waits for both, and the failure is
			// counted and also kept as an exception.
			new PostXMLCommand(IPPhoneClientType.Cisco, Address, text(marker), User, Password, Wait, 1, results).asyncSend();
			new PostXMLCommand(IPPhoneClientType.Cisco, Address, text(marker), User, "wrong", Wait, 1, results).asyncSendWithDelay(100);
			results.join(2, Wait);
			Assert.Equal(new[] { 1, 1, 1 }, new[] { results.succeeded, results.failed, results.exceptions.items.Count });
		}

		[Fact]
		public void PhoneUtilsSendExecuteItemsAndReadThePhoneName()
		{
			string marker = Guid.NewGuid().ToString(), url = "http://127.0.0.1:8080/App-Galmetra/PhonePages/AppGalmetraMenu.aspx?m=";
			AsyncResults results = new AsyncResults();
			PhoneUtils.sendURL(url + marker, User, Password, Address, Wait, 1, results);
			// Asking for both directions gives two execute items, receive and then transmit, each
			// with the marker as host and port 5000, as the assert further down shows.
			PhoneUtils.audioControl(Address, User, Password, marker, StreamDirection.StreamDirectionBoth, true, "", Wait, 1, results);
			results.join(2, Wait);
			Assert.Equal(2, results.succeeded);
			Assert.Equal("<CiscoIPPhoneExecute><ExecuteItem URL=\"" + url + marker + "\"/></CiscoIPPhoneExecute>", sent(url + marker).Value);
			Assert.Equal("<CiscoIPPhoneExecute><ExecuteItem Priority=\"0\" URL=\"RTPRx:" + marker + ":5000\" /><ExecuteItem Priority=\"0\" URL=\"RTPTx:" + marker + ":5000\" /></CiscoIPPhoneExecute>", sent("RTPRx:" + marker).Value);
			// This overload takes a logger instead of results, so the test can only check what the
			// phone received.
			PhoneUtils.sendURL(url + marker + "d", User, Password, Address, TimeSpan.FromMilliseconds(100), Wait, 1, new NullLogger());
			Assert.NotNull(sent(url + marker + "d"));
			Assert.Equal("SEP001122334455", PhoneUtils.getPhoneName(Address));
		}

		[Fact]
		public void EncodedTextReadsBackAsGivenAndIsCutBetweenCharacters()
		{
			Assert.Equal("Reception &quot;Main&quot;", PhoneUtils.phoneEncodeXML("Reception \"Main\""));
			// Curly quotes come back unchanged through an XML parser after encoding.
			Assert.Equal("“Main” Reception", XElement.Parse("<Title>" + PhoneUtils.phoneEncodeXML("“Main” Reception") + "</Title>").Value);
			// Keeps 32 characters: "Corporate Directory - Sales & Ma" is 32 long. The & is counted
			// as one character and still parses, so the cut is made before escaping and never
			// splits an entity.
			Assert.Equal("Corporate Directory - Sales & Ma", XElement.Parse("<Title>" + PhoneUtils.phoneEncodeXML32Char("Corporate Directory - Sales & Marketing") + "</Title>").Value);
		}
	}

	public class EndpointControlTests
	{
		[Fact]
		public void EachClientTypeIsPostedToItsPathAndTheAnswersKept()
		{
			string marker = Guid.NewGuid().ToString(), xml = text(marker);
			// Each client type must reach its own path with the same content, tagged per type so
			// the four requests stay apart.
			foreach (var (type, path) in new[] { (IPPhoneClientType.Cisco, "/CGI/Execute"), (IPPhoneClientType.Shoretel, "/push"), (IPPhoneClientType.Atlas, "/IPSpeakerExecute"), (IPPhoneClientType.MeldaLor, "/test.html") })
			{
				Assert.Contains("<CiscoIPPhoneResponse>", Endpoint.EndpointExecute.postXML(type, Address, xml.Replace(marker, marker + type), User, Password, Wait, 1));
				Assert.Equal(path, (string)sent(marker + type).Attribute("path"));
				Assert.Equal(xml.Replace(marker, marker + type), sent(marker + type).Value);
			}
			AsyncResults results = new AsyncResults();
			// Unlike the PhoneControl command above, which throws for a refused user, this
			// syncSend returns, and the refusal is counted as a failure in results.
			new Endpoint.PostXMLCommand(IPPhoneClientType.Cisco, Address, xml, User, "wrong", Wait, 1, results).syncSend();
			string url = "http://127.0.0.1:8080/App-Galmetra/PhonePages/AppGalmetraMenu.aspx?m=" + marker;
			Endpoint.PhoneUtils.sendURL(url, User, Password, Address, Wait, 1, results);
			results.join(2, Wait);
			Assert.Equal(new[] { 1, 1 }, new[] { results.succeeded, results.failed });
			// Every kept result is a response document, the failed one as well as the successful
			// one.
			Assert.All(results.results, r => Assert.StartsWith("<CiscoIPPhoneResponse>", r));
			Assert.Equal("<CiscoIPPhoneExecute><ExecuteItem URL=\"" + url + "\"/></CiscoIPPhoneExecute>", sent(url).Value);
			Assert.Equal("SEP001122334455", Endpoint.PhoneUtils.getPhoneName(Address));
		}

		[Fact]
		public void EncodedTextEscapesItsQuotes()
		{
			Assert.Equal("Reception &quot;Main&quot;", Endpoint.PhoneUtils.phoneEncodeXML("Reception \"Main\""));
		}
	}

	/// <summary>
	/// AXL against the CallManager stand-in that the site has as cluster 1 (version 10).
	/// </summary>
	public class AxlCommandTests
	{
		/// <summary>
		/// Read once, in the static initializer, from cluster 1's row in the site database, so
		/// these tests need that row as the site has it.
		/// </summary>
		static readonly App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsRow cluster = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", 1))[0];
		/// <summary>
		/// The only argument that differs from version6 below is the last one.
		/// </summary>
		static readonly AXLContext context = new AXLContext(new[] { cluster.address }, cluster.userName, cluster.password, new NullLogger(), false, true, false, true);

		[Fact]
		public void GetCommandsReadPhonesLinesPartitionsAndCallManagers()
		{
			Phone phone = GetPhoneCommand.parseResponse(new GetPhoneCommand(context, "SEP001122334455").send());
			Assert.Equal(new object[] { new Guid("a0000000-0000-4000-8000-000000000001"), 1, "Cisco 7960", "Phone", "DP_London", "CSS_Internal" }, new object[] { phone.pkid, phone.ctiid, phone.model, phone.phoneClass, phone.devicePoolName, phone.callingSearchSpaceName });
			// An unknown device throws, and the message joins a fixed prefix to the server's fault
			// text.
			string fault = Assert.Throws<Exception>(() => new GetPhoneCommand(context, "SEP0000DEADBEEF").send()).Message;
			Assert.StartsWith("AXL returned an error in response.", fault);
			Assert.Contains("Item not valid: the device was not found", fault);
			Assert.Contains("<pattern>1001</pattern>", new GetLineCommand(context, "{80000000-0000-4000-8000-000000000001}").send());
			// The % wildcard lists the matching phones in this exact order.
			Assert.Equal(new[] { "SEP00AABBCCDD01", "SEP00AABBCCDD02", "SEP00AABBCCDD0E", "SEP00AABBCCDD0F" }, ListPhoneByNameCommand.parseResponse(new ListPhoneByNameCommand(context, "SEP00AABBCCDD%").send()).Select(p => p.name));
			// A pattern with '&' still makes a valid request and is answered with no phones.
			Assert.Empty(ListPhoneByNameCommand.parseResponse(new ListPhoneByNameCommand(context, "Lobby & Hall%").send()));
			Assert.Equal("PT_Internal", GetRoutePartitionCommand.parseResponse(new GetRoutePartitionCommand(context).send()).Single().name);
			Guid cm = new Guid("60000000-0000-4000-8000-000000000001");
			Assert.Equal(cm, GetCallManagerCommand.parseResponse(new GetCallManagerCommand(context, "cucm1").send()).uuid);
			Assert.Equal("cucm1", GetCallManagerCommand.parseResponse(new GetCallManagerCommand(context, cm).send()).name);
			Assert.Equal(new[] { "cucm1" }, GetCallManagerGroupCommand.parseResponse(new GetCallManagerGroupCommand(context, "Default").send()).members);
			Assert.Equal("10.5.2.10000-5", GetCallManagerVersionCommand.parseResponse(new GetCallManagerVersionCommand(context).send(), true));
			// RisPort, as a version 6 server is reached.
			AXLContext version6 = new AXLContext(new[] { cluster.address }, cluster.userName, cluster.password, new NullLogger(), false, true, false, false);
			// Reads the phone through sendRIS and not through AXL.
			Assert.Equal("SEP001122334455", GetPhoneCommand.parseResponse(new GetPhoneCommand(version6, "SEP001122334455").sendRIS()).name);
		}

		[Fact]
		public void AddedLineAndPhoneAreThereForTheNextGetAndReset()
		{
			try
			{
				string line = AddLineCommand.parseResponse(new AddLineCommand(context, "3999", "{90000000-0000-4000-8000-000000000001}", new CallManagerProfile("4.0")).send());
				Assert.Contains("<pattern>3999</pattern>", new GetLineCommand(context, line).send());
				string phone = AddPhoneCommand.parseResponse(new AddPhoneCommand(context, "SEP0000AAAA3999", "{d0000000-0000-4000-8000-000000000001}", "{c0000000-0000-4000-8000-000000000001}", "4.0", line).send());
				Phone added = GetPhoneCommand.parseResponse(new GetPhoneCommand(context, "SEP0000AAAA3999").send());
				Assert.Equal(new object[] { new Guid(phone), "Cisco 30 VIP", "MeldaLor Virtual Phone", "Default", "CSS_Internal" }, new object[] { added.pkid, added.model, added.description, added.devicePoolName, added.callingSearchSpaceName });
				new DoDeviceResetCommand(context, "SEP0000AAAA3999", false).send();
				// The exception message must be exactly this text.
				Assert.Equal("Unknown Call Manager version.", Assert.Throws<Exception>(() => new AddPhoneCommand(context, "SEP0000AAAA3998", "{d0000000-0000-4000-8000-000000000001}", null, "4.1", line).send()).Message);
			}
			finally
			{
				// The stand-in makes its data again from the file, without what was added.
				File.SetLastWriteTimeUtc(Path.Combine(Site.Root, ".run/callmanager/data.sql"), DateTime.UtcNow);
			}
		}
	}

	/// <summary>
	/// A CallManager before version 5 (AXL over plain HTTP) of the tests' own: the stand-in on
	/// 127.0.0.1:8081 with a copy of its data.
	/// </summary>
	public sealed class CallManager4 : IDisposable
	{
		public const string Address = "127.0.0.1:8081", User = "ccmadmin", Password = "cm4";
		/// <summary>
		/// A new folder for every instance, so the copied data of one run never meets another.
		/// </summary>
		public readonly string Data = Path.Combine(Path.GetTempPath(), "callmanager4-" + Guid.NewGuid());
		readonly Process process;

		public CallManager4()
		{
			Directory.CreateDirectory(Data);
			File.Copy(Path.Combine(Site.Root, "stubs/CallManager/data.sql"), Path.Combine(Data, "data.sql"));
			// Standard output is redirected so that the constructor can read the first line of the
			// server.
			process = Process.Start(new ProcessStartInfo("dotnet", String.Format("\"{0}/stubs/CallManager/bin/Debug/net10.0/CallManager.dll\" --data \"{1}\" --port 8081 --user {2} --password {3}", Site.Root, Data, User, Password)) { UseShellExecute = false, RedirectStandardOutput = true });
			// It says where it listens once it does.
			process.StandardOutput.ReadLine();
		}

		public void Dispose()
		{
			process.Kill();
			Directory.Delete(Data, true);
		}
	}

	/// <summary>
	/// xUnit creates one CallManager4 for all tests of this class and disposes it after the last
	/// one, so a data change made by one test is still there for the next.
	/// </summary>
	public class CallManager4Tests : IClassFixture<CallManager4>
	{
		readonly CallManager4 callManager;

		public CallManager4Tests(CallManager4 callManager)
		{
			this.callManager = callManager;
		}

		[Fact]
		public void ResetPhonesResetsEachPhoneAndThrowsWhenRefused()
		{
			SOAPCalls.resetPhones(new[] { "SEP001122334455", "SEP00AABBCCDD01" }, CallManager4.Address, CallManager4.User, CallManager4.Password);
			// A wrong password makes resetPhones throw WebException.
			Assert.Throws<WebException>(() => SOAPCalls.resetPhones(new[] { "SEP001122334455" }, CallManager4.Address, CallManager4.User, "wrong"));
		}

		[Fact]
		public void VersionIsTheHighestInstalledOne()
		{
			string data = Path.Combine(callManager.Data, "data.sql");
			// Replaces the installed version with an older one and adds 4.1(3), so the highest
			// installed version is 4.1(3). This changes only the private copy.
			File.WriteAllText(data, File.ReadAllText(data).Replace("'CCM10.5(2)');", "'CCM3.3(2)');\ninsert into componentversion values ('Cisco CallManager Administration', '4.1.3', 'CCM4.1(3)');"));
			AXLContext context = new AXLContext(new[] { CallManager4.Address }, CallManager4.User, CallManager4.Password, new NullLogger(), false, false, false, false);
			Assert.Equal("4.1(3)", GetCallManagerVersionCommand.parseResponse(new GetCallManagerVersionCommand(context).send(), false));
		}
	}

	public class AvvidSetupTests
	{
		[Fact]
		public void CMSetupRunsItsScriptsOnTheServerUpToTheShareMapping()
		{
			// The CallManager's database server is the SQL Server stand-in; its share can't be mapped here.
			string folder = Path.Combine(Path.GetTempPath(), "cmsetup-" + Guid.NewGuid()), master = DBTools.getSSPIConnectionString("127.0.0.1", "master");
			Directory.CreateDirectory(folder);
			// The first script has a GO separator and the {PhUser} placeholder. The two later ones
			// use {PhPwd}. The expected rows show both placeholders filled with the same value.
			File.WriteAllText(Path.Combine(folder, "Start MSDTC.sql"), "create table CMSetupSteps (step varchar(40), phoneUser varchar(40))\nGO\ninsert into CMSetupSteps values ('Start MSDTC', '{PhUser}')");
			foreach (string step in new[] { "Server Setup1", "Server Setup2" })
			{
				File.WriteAllText(Path.Combine(folder, step + ".sql"), "insert into CMSetupSteps values ('" + step + "', '{PhPwd}')");
			}
			try
			{
				// setup throws at the share mapping. By then it has run Start MSDTC and Server
				// Setup1, but not Server Setup2.
				Assert.Throws<DllNotFoundException>(() => CMSetup.setup("127.0.0.1", "Administrator", "secret", folder));
				Assert.Equal(new[] { "Start MSDTC MeldaLor", "Server Setup1 MeldaLor" }, DBTools.getDataTable(master, "select step + ' ' + phoneUser from CMSetupSteps").Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
			}
			finally
			{
				// Drops the table from master, so the next run can create it again.
				DBTools.executeNonQuery(master, "drop table CMSetupSteps");
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Plays the service on 127.0.0.1:5678: sends handshake, reads the commands, answers reply.
		/// </summary>
		static string serve(string handshake, string reply, Action send, out Exception error)
		{
			// A fixed port, so only one serve can listen at a time.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 5678);
			listener.Start();
			string received = "";
			Thread service = new Thread(() =>
			{
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					stream.Write(Encoding.ASCII.GetBytes(handshake), 0, handshake.Length);
					byte[] buffer = new byte[1024];
					// Reads until the text ends with </SACommands> or the client closes the
					// connection.
					for (int n; !received.EndsWith("</SACommands>") && (n = stream.Read(buffer, 0, buffer.Length)) > 0; )
					{
						received += Encoding.ASCII.GetString(buffer, 0, n);
					}
					stream.Write(Encoding.ASCII.GetBytes(reply), 0, reply.Length);
				}
			});
			service.Start();
			// Runs send on this thread while the service thread answers. Record.Exception returns
			// what send threw, or null.
			error = Record.Exception(send);
			// Waits up to 5000 ms for the service thread before stopping the listener.
			service.Join(5000);
			listener.Stop();
			return received;
		}

		[Fact]
		public void SocketCommandSendsTheCommandsAfterTheHandshake()
		{
			Exception error;
			// Both commands arrive inside one SACommands element, in the order they were given.
			Assert.Equal("<SACommands><Reset/><Play/></SACommands>", serve("<SAMessage>HAND SHAKE</SAMessage>", "<SAMessage>OK</SAMessage>", () => SocketCommand.sendCommands("<Reset/>", "<Play/>"), out error));
			Assert.Null(error);
			serve("<SAMessage>HAND SHAKE</SAMessage>", "<SAMessage>NO</SAMessage>", () => SocketCommand.sendCommands("<Reset/>"), out error);
			Assert.Equal("There was an error executing the command.", error.Message);
			// Another service on the port: nothing is sent to it.
			Assert.Equal("", serve("<SAMessage>BUSY</SAMessage>", "", () => SocketCommand.sendCommands("<Reset/>"), out error));
			Assert.Equal("The service did not answer the handshake.", error.Message);
		}
	}
}
