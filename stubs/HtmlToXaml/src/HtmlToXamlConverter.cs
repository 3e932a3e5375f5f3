// Stands in for HtmlToXaml.HtmlToXamlConverter: HTML text of a message to the XAML of a WPF flow
// document; paragraphs, line breaks, bold, italic, underline and links are kept, other tags dropped.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

namespace HtmlToXaml
{
	public static class HtmlToXamlConverter
	{
		private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		private static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>", RegexOptions.Compiled);
		private static readonly Regex Href = new Regex(@"href\s*=\s*[""']?([^""'\s>]*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		private static readonly Dictionary<string, string> Inlines = new Dictionary<string, string>
		{
			["b"] = "Bold", ["strong"] = "Bold", ["i"] = "Italic", ["em"] = "Italic", ["u"] = "Underline", ["a"] = "Hyperlink"
		};

		/// <summary>
		/// The XAML of a FlowDocument holding the text, or of a Section when asFlowDocument is false.
		/// </summary>
		public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
		{
			var output = new StringWriter();
			using (var writer = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				writer.WriteStartElement(asFlowDocument ? "FlowDocument" : "Section", XamlNamespace);
				writer.WriteAttributeString("xml", "space", null, "preserve");
				var open = new List<string>();
				var paragraph = false;
				var position = 0;
				foreach (Match tag in Tag.Matches(htmlString ?? string.Empty))
				{
					WriteText(htmlString.Substring(position, tag.Index - position));
					position = tag.Index + tag.Length;
					var name = tag.Groups[2].Value.ToLowerInvariant();
					var closing = tag.Groups[1].Value.Length > 0;
					// The public converter also turns lists, tables and headings into their flow
					// elements and applies inline styles; here only these tags take effect.
					if (name == "p" || name == "div")
					{
						EndParagraph();
					}
					else if (name == "br")
					{
						StartParagraph();
						writer.WriteStartElement("LineBreak", XamlNamespace);
						writer.WriteEndElement();
					}
					else if (Inlines.TryGetValue(name, out var element))
					{
						if (closing)
						{
							var index = open.LastIndexOf(element);
							while (index >= 0 && open.Count > index)
							{
								writer.WriteEndElement();
								open.RemoveAt(open.Count - 1);
							}
							continue;
						}
						StartParagraph();
						writer.WriteStartElement(element, XamlNamespace);
						var href = Href.Match(tag.Groups[3].Value);
						if (element == "Hyperlink" && href.Success)
						{
							writer.WriteAttributeString("NavigateUri", WebUtility.HtmlDecode(href.Groups[1].Value));
						}
						open.Add(element);
					}
				}
				WriteText(htmlString?.Substring(position));
				EndParagraph();
				writer.WriteEndElement();

				void WriteText(string text)
				{
					if (string.IsNullOrEmpty(text))
					{
						return;
					}
					StartParagraph();
					writer.WriteStartElement("Run", XamlNamespace);
					writer.WriteString(WebUtility.HtmlDecode(text));
					writer.WriteEndElement();
				}

				void StartParagraph()
				{
					if (!paragraph)
					{
						writer.WriteStartElement("Paragraph", XamlNamespace);
						paragraph = true;
					}
				}

				void EndParagraph()
				{
					for (; open.Count > 0; open.RemoveAt(open.Count - 1))
					{
						writer.WriteEndElement();
					}
					if (paragraph)
					{
						writer.WriteEndElement();
						paragraph = false;
					}
				}
			}
			return output.ToString();
		}
	}
}
