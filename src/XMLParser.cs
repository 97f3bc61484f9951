using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// Reads XML into XMLNode / XMLNodeList: the returned node holds the document element. Each element is
/// an XMLNode; its child elements of one tag form an XMLNodeList under that tag, its text is under
/// "_text" ("" when it has none) and each attribute under "@name".
/// </summary>
[System.Serializable]
public class XMLParser
{
	public virtual XMLNode Parse(string content)
	{
		XMLNode root = new XMLNode();
		Stack<XMLNode> nodes = new Stack<XMLNode>();
		Stack<StringBuilder> texts = new Stack<StringBuilder>();
		Stack<bool> hasChildren = new Stack<bool>();
		nodes.Push(root);
		texts.Push(new StringBuilder());
		hasChildren.Push(false);
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.DtdProcessing = DtdProcessing.Ignore;
		settings.IgnoreComments = true;
		settings.IgnoreProcessingInstructions = true;
		try
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(content ?? string.Empty), settings))
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
					case XmlNodeType.Element:
						XMLNode node = new XMLNode();
						XMLNode parent = nodes.Peek();
						XMLNodeList list = parent[reader.Name] as XMLNodeList;
						if (list == null)
						{
							list = new XMLNodeList();
							parent[reader.Name] = list;
						}
						list.Add(node);
						hasChildren.Pop();
						hasChildren.Push(true);
						bool empty = reader.IsEmptyElement;
						while (reader.MoveToNextAttribute())
						{
							node["@" + reader.Name] = reader.Value;
						}
						if (empty)
						{
							node["_text"] = string.Empty;
						}
						else
						{
							nodes.Push(node);
							texts.Push(new StringBuilder());
							hasChildren.Push(false);
						}
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						texts.Peek().Append(reader.Value);
						break;
					case XmlNodeType.EndElement:
						string text = texts.Pop().ToString();
						if (hasChildren.Pop() && text.Trim().Length == 0)
						{
							text = string.Empty;
						}
						nodes.Pop()["_text"] = text;
						break;
					}
				}
			}
		}
		catch (XmlException e)
		{
			Board.Log("XMLParser: " + e.Message);
		}
		return root;
	}
}
