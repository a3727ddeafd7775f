using System.Net.Mail;

namespace Shared.Net
{
	public class Mailer
	{
		/// <summary>
		/// Sends one message; cc, bcc and attachments are left out when empty. The server may be
		/// given as host:port.
		/// </summary>
		public static void sendMessage(string smtpServer, string from, string to, string cc, string bcc, string subject, string body, string[] attachments, bool isHtml)
		{
			using (MailMessage message = new MailMessage(from, to, subject, body))
			{
				if (cc != null && cc != "")
				{
					message.CC.Add(cc);
				}
				if (bcc != null && bcc != "")
				{
					message.Bcc.Add(bcc);
				}
				if (attachments != null)
				{
					foreach (string attachment in attachments)
					{
						message.Attachments.Add(new Attachment(attachment));
					}
				}
				message.IsBodyHtml = isHtml;
				string[] server = smtpServer.Split(':');
				new SmtpClient(server[0], server.Length > 1 ? int.Parse(server[1]) : 25).Send(message);
			}
		}
	}
}
