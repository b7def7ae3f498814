/*
 * Builds XML trees in memory and writes them out as indented text, loads XML from a file or a
 * literal string, and evaluates small arithmetic programs written as XML. A Util_XML instance owns
 * one root Node created by CreateRoot, which must be called before Save. The expression evaluator
 * shares a static table of named variables, filled by AddVariables or ParseVariables and read
 * through GetVariables. ParseMathExpression works on a copy of that table, so values computed
 * inside an expression never reach the shared table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

public class Util_XML 
{
	/// <summary>
	/// Write-only tree node: attributes and children are appended and emitted in insertion order by
	/// Save; nothing can be read back except the tag.
	/// </summary>
	public class Node
	{

		private string _text;
		private string _tag;
		private Dictionary<string, string> _attributes = new Dictionary<string, string>();
		private List<Node> _child = new List<Node>();
		
		public Node(string tag)
		{
			_tag = tag;
		}
		
		public string Text
		{
			set { _text = value; }
		}
		
		public string Tag
		{
			get { return _tag; }
		}
			
	
		/// <summary>
		/// Attribute names must be unique per node, because the backing dictionary's Add throws on
		/// a name already present.
		/// </summary>
		public void AddAttribute(string tag, string value)
		{
			_attributes.Add(tag, value.ToString());
		}
		
		public void AddAttribute(string tag, float value)
		{
			_attributes.Add(tag, value.ToString());
		}
		
		public void AddAttribute(string tag, int value)
		{
			_attributes.Add(tag, value.ToString());
		}
		
		/// <summary>
		/// The double is narrowed to float before formatting, so it prints with float precision.
		/// </summary>
		public void AddAttribute(string tag, double value)
		{
			AddAttribute(tag, (float)value);
		}
		
		public Node AddChild(string tag)
		{
			Node child = new Node(tag);
			_child.Add(child);
			return child;
		}
		
		/// <summary>
		/// Appends this node and its subtree to ret, indenting one tab per depth level. A node "a"
		/// with attribute x=1 and no children or text at tab 0 gives "&lt;a x=\"1\"&gt;", then an
		/// empty line, then "&lt;/a&gt;".
		/// </summary>
		public void Save(ref string ret, int tab = 0)
		{
			for (int ii = 0; ii < tab; ii++)
			{
				ret += "\t";	
			}
			ret += "<" + _tag;

			foreach(KeyValuePair<string, string> kvp in _attributes)
			{
				string tag = kvp.Key;
				string tag_value = kvp.Value;				
				ret += " " + tag + "=" + '\"' + tag_value + '\"';
			}		
			ret += ">\n";

			for (int index = 0; index < _child.Count; index++)
			{
				Node child = _child[index];
				child.Save(ref ret, tab + 1);
			}
				
			ret += "\n";
			
			for (int ii = 0; ii < tab; ii++)
			{
				ret += "\t";	
			}
			
			// Text is written after all children and just before the closing tag, on its own
			// indented line.
			if(string.IsNullOrEmpty(_text))
			{
				ret += "</" + _tag + ">\n";
			}
			else
			{
				ret += _text + "\n";
				
				for (int ii = 0; ii < tab; ii++)
				{
					ret += "\t";	
				}
				
				ret += "</" + _tag + ">\n";
			}
		}
	}
	
	private enum OPERATOR
	{
		kVariable,
		kExtern,
		kMul,
		kAdd,
		kSub,
		kRandom
	};

	private Node _root;

	public Node CreateRoot(string tag)
	{
		_root = new Node(tag);
		return _root;	
	}
	
	/// <summary>
	/// Serializes the whole tree into one string before writing it through the file wrapper.
	/// </summary>
	private void Save(Util_File f, Util_XML.Node root)
	{
		string buf = string.Empty;
		root.Save(ref buf, 0);
		f.Write(buf);
	}

	/// <summary>
	/// With toString set, the file argument is ignored and the XML text is returned; otherwise the
	/// text is written to the file and the result of Close(true) is returned.
	/// </summary>
	public string Save(string file, bool toString = false)
	{
		if (toString)
		{
			string buf = string.Empty;
			_root.Save(ref buf, 0);
			return buf;
		}
		
		Util_File f = new Util_File(file, Util_File.Type.kWrite);
		Save(f, _root);
		
		return f.Close(true);
	}

	/// <summary>
	/// Prepends an XML declaration and then treats the argument as a file path if that file exists,
	/// otherwise as the XML content itself; a parse failure is logged and returns null.
	/// </summary>
	public static XDocument Load(string file)
	{
		string buf = "<?xml version=\"1.0\"?>\n";
		if(Util_File.Exists(file, true))
		{
			Util_File f = Util_File.OpenRead(file, true);
			buf += f.ReadString();
			f.Close();
		}
		else
		{
			buf += file;
		}

		if (string.IsNullOrEmpty(buf) == true)
		{
			return null;
		}
		
		Debug.Log(buf);
		try
		{
			XDocument doc = XDocument.Parse(buf);

			return doc;
		}
		catch(XmlException ex) 
		{
			Debug.LogWarning(buf);
			Debug.LogError(ex.Message);
			return null;
		}
	}

	/// <summary>
	/// Maps element names to operations; filled on the first ParseMathExpression call and reused
	/// afterwards.
	/// </summary>
	private static Dictionary<string,OPERATOR> _operators = new Dictionary<string,OPERATOR>();
	/// <summary>
	/// Shared variable table that every expression starts from; it persists until
	/// ClearAllVariables.
	/// </summary>
	private static Dictionary<string, float> OperatorsVariables = new Dictionary<string, float>();

	public static void ClearAllVariables()
	{
		OperatorsVariables.Clear();
	}

	/// <summary>
	/// The first value stored under a name wins; later calls with the same name are ignored.
	/// </summary>
	public static void AddVariables(string name, float value)
	{
		if (OperatorsVariables.ContainsKey(name) == false)
		{
			OperatorsVariables.Add(name, value);
		}
	}

	/// <summary>
	/// Unknown names read as 0.
	/// </summary>
	public static float GetVariables(string name)
	{
		if (OperatorsVariables.ContainsKey(name))
			return OperatorsVariables[name];
			return 0;
	}

	/// <summary>
	/// Expects "&lt;root&gt;" holding "variable" elements with name and value attributes; as in
	/// AddVariables, names already present keep their old value.
	/// </summary>
	public static void ParseVariables(string buffer)
	{
		XDocument doc = XDocument.Parse(buffer);
		XElement root = doc.Element("root");
		IEnumerable<XElement> childs = root.Elements("variable");
		System.Globalization.CultureInfo customCulture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
		customCulture.NumberFormat.CurrencyDecimalSeparator = ".";

		foreach(var child in childs)
		{
			string name = child.Attribute("name").Value;
            float value = Float.Parse(child.Attribute("value").Value, NumberStyles.Any, customCulture);
            if (OperatorsVariables.ContainsKey(name) == false)
			{
				OperatorsVariables.Add(name, value);
			}
		}
	}


	/// <summary>
	/// Runs the children of "&lt;root&gt;" in document order as a small program and returns the
	/// variable "$result". With shared level=3, "&lt;extern name=\"level\"/&gt;&lt;mul out=\"t\"
	/// arg1=\"level\" arg2=\"2\"/&gt;&lt;add out=\"$result\" arg1=\"t\" arg2=\"1\"/&gt;" gives t=6
	/// and a result of 7. Any unknown element, unresolvable argument or missing extern aborts with
	/// 0, and an empty buffer returns default_value.
	/// </summary>
	public static float ParseMathExpression(string buffer, float default_value = 1.0f)
	{
		// A local copy, so outputs and local "variable" elements are discarded after the call and
		// never pollute the shared table.
		Dictionary<string, float> OperatorsVariables = new Dictionary<string, float>(Util_XML.OperatorsVariables);

		if (_operators.Count == 0)
		{
			_operators.Add("variable", OPERATOR.kVariable);
			_operators.Add("extern", OPERATOR.kExtern);
			_operators.Add("mul", OPERATOR.kMul);
			_operators.Add("add", OPERATOR.kAdd);
			_operators.Add("sub", OPERATOR.kSub);
			_operators.Add("random", OPERATOR.kRandom);
		}
		if(string.IsNullOrEmpty(buffer))
		{
			UnityEngine.Debug.LogWarning("*** Errore buffer per operazione matematica vuoto. Probabilmente Download non riuscito.");
			return default_value;			
		}

		XDocument doc = XDocument.Parse(buffer);
		XElement root = doc.Element("root");
		IEnumerable<XElement> childs = root.Elements();
		foreach(XElement child in childs)
		{
			string elem_name = child.Name.ToString();
			// Evaluation stops at the first unknown element and returns 0, even if earlier steps
			// succeeded.
			if (_operators.ContainsKey(elem_name) == false)
			{
				UnityEngine.Debug.LogWarning("*** Cannot found type: " + elem_name);
				return 0;
			}
			OPERATOR op = _operators[elem_name];
			string OperationOut = string.Empty;
			float result = 0.0f;
			string OperationArg1 = string.Empty;
			string OperationArg2 = string.Empty;
			float value_arg1 = 0.0f;
			float value_arg2 = 0.0f;
			System.Globalization.CultureInfo customCulture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
			customCulture.NumberFormat.CurrencyDecimalSeparator = ".";

			switch(op)
			{
			// Declares a local value; if the name already exists, the existing value is kept.
			case OPERATOR.kVariable:
				OperationOut = child.Attribute("name").Value;
                result = Float.Parse(child.Attribute("value").Value, NumberStyles.Any, customCulture);
                if (OperatorsVariables.ContainsKey(OperationOut) == false)
				{
					OperatorsVariables.Add(OperationOut, result);
				}
				break;
			// Only checks that a shared variable with this name exists; it produces no value of
			// its own.
			case OPERATOR.kExtern:
				OperationOut = child.Attribute("name").Value;
				if (OperatorsVariables.ContainsKey(OperationOut) == false)
				{
					UnityEngine.Debug.LogWarning("*** Cannot found variable: " + OperationOut + ". Util_XML.Operator return 0");
					return 0;
				}
				break;
			// Each argument is first looked up as a variable name and only otherwise parsed as a
			// number, so a variable named "2" would win over the literal 2.
			case OPERATOR.kAdd:
				OperationOut = child.Attribute("out").Value;
				OperationArg1 = child.Attribute("arg1").Value;
				OperationArg2 = child.Attribute("arg2").Value;
				if (OperatorsVariables.ContainsKey(OperationArg1) == false)
				{	
					try
					{
                        value_arg1 = Float.Parse(OperationArg1, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : " + OperationArg1 + " + " + OperationArg2 + ": " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg1 = OperatorsVariables[OperationArg1];
				}
				
				if (OperatorsVariables.ContainsKey(OperationArg2) == false)
				{
					try
					{
                        value_arg2 = Float.Parse(OperationArg2, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : " + OperationArg1 + " + " + OperationArg2 + ": " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg2 = OperatorsVariables[OperationArg2];
				}
				result = value_arg1 + value_arg2;
				// The out name must be new within this evaluation, since Add throws on a name
				// already present, including names copied from the shared table.
				OperatorsVariables.Add(OperationOut, result);
				break;
			case OPERATOR.kMul:
				OperationOut = child.Attribute("out").Value;
				OperationArg1 = child.Attribute("arg1").Value;
				OperationArg2 = child.Attribute("arg2").Value;
				if (OperatorsVariables.ContainsKey(OperationArg1) == false)
				{	
					try
					{
                        value_arg1 = Float.Parse(OperationArg1, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : " + OperationArg1 + " * " + OperationArg2 + ": " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg1 = OperatorsVariables[OperationArg1];
				}
				
				if (OperatorsVariables.ContainsKey(OperationArg2) == false)
				{
					try
					{
                        value_arg2 = Float.Parse(OperationArg2, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : " + OperationArg1 + " * " + OperationArg2 + ": " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg2 = OperatorsVariables[OperationArg2];
				}
				result = value_arg1 * value_arg2;
				OperatorsVariables.Add(OperationOut, result);
				break;
			case OPERATOR.kSub:
				OperationOut = child.Attribute("out").Value;
				OperationArg1 = child.Attribute("arg1").Value;
				OperationArg2 = child.Attribute("arg2").Value;
				if (OperatorsVariables.ContainsKey(OperationArg1) == false)
				{	
					try
					{
                        value_arg1 = Float.Parse(OperationArg1, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : " + OperationArg1 + " - " + OperationArg2 + ": " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg1 = OperatorsVariables[OperationArg1];
				}
				
				if (OperatorsVariables.ContainsKey(OperationArg2) == false)
				{
					try
					{
                        value_arg2 = Float.Parse(OperationArg2, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : " + OperationArg1 + " - " + OperationArg2 + ": " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg2 = OperatorsVariables[OperationArg2];
				}

				result = value_arg1 - value_arg2;
				OperatorsVariables.Add(OperationOut, result);
				break;
			// Resolves both arguments the same way as the arithmetic operations and passes them to
			// RandomFromDistribution at the _60 confidence level; the output is fresh on each
			// call.
			case OPERATOR.kRandom:
				OperationOut = child.Attribute("out").Value;
				OperationArg1 = child.Attribute("arg1").Value;
				OperationArg2 = child.Attribute("arg2").Value;
				if (OperatorsVariables.ContainsKey(OperationArg1) == false)
				{	
					try
					{
                        value_arg1 = Float.Parse(OperationArg1, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : random(" + OperationArg1 + ", " + OperationArg2 + "): " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg1 = OperatorsVariables[OperationArg1];
				}
				
				if (OperatorsVariables.ContainsKey(OperationArg2) == false)
				{
					try
					{
                        value_arg2 = Float.Parse(OperationArg2, NumberStyles.Any, customCulture);
                    }
					catch(FormatException ex) 
					{
						UnityEngine.Debug.LogWarning("*** Cannot resolved : random(" + OperationArg1 + ", " + OperationArg2 + "): " + ex.Message);
						return 0;
					}
				}
				else
				{
					value_arg2 = OperatorsVariables[OperationArg2];
				}
				result =  RandomFromDistribution.RandomRangeNormalDistribution(value_arg1, value_arg2, RandomFromDistribution.ConfidenceLevel_e._60);
				OperatorsVariables.Add(OperationOut, result);
				break;
			}
		}
			
		// A program that never writes "$result" returns 0, not default_value.
		if (OperatorsVariables.ContainsKey("$result") == false)
		{
			UnityEngine.Debug.LogWarning("*** Cannot found : $result");
			return 0;
		}
		
		float ret = OperatorsVariables["$result"];
		return ret;
	}
}
