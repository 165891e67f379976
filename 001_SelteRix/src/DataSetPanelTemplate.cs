/*
 * Builds DataSetPanel instances from a template read from configuration. Each panel gets the
 * template's size and growth flags and a deep copy of its configuration without the General
 * section. The DataSet command for the company's client data provider is chosen, falling back to
 * the first DataSet command. Its Expression is rewritten by replacing each declared "@Name"
 * placeholder with text built from the caller's parameters XML. Only the copy is changed, so one
 * template can serve many panels with different parameters.
 */
using System;
using System.Xml;

namespace SelteRix
{
	/// <summary>
	/// Summary description for DataSetPanelTemplate.
	/// </summary>
	public class DataSetPanelTemplate : IWorkingAreaPanelTemplate
	{
		#region private properties

		private string _Name;
		private int _PreferredHeight;
		private int _PreferredWidth;
		private bool _HeightCanGrow;
		private bool _WidthCanGrow;

		/// <summary>
		/// Must be set before CreatePanel, which clones it and reads the original command's
		/// expression from it.
		/// </summary>
		public XmlNode AdditionalConfiguration;

		#endregion

		#region public methods

		public DataSetPanelTemplate ()
		{
			
			Initialize();
			
		}

		private void Initialize()
		{

			_Name = "DataSetPanelTemplate";
			// Defaults of a 2x2 size with no growth.
			_PreferredHeight = _PreferredWidth = 2;
			_HeightCanGrow = _WidthCanGrow = false;

		}

		public string Name
		{
			get
			{ return _Name; }
			set
			{ _Name = value; }
		}
		
		public int PreferredHeight
		{
			get
			{ return _PreferredHeight; }
			set
			{ _PreferredHeight = value; }
		}

		public int PreferredWidth
		{
			get
			{ return _PreferredWidth; }
			set
			{ _PreferredWidth = value; }
		}

		public bool HeightCanGrow
		{
			get	{ return _HeightCanGrow; }
			set	{ _HeightCanGrow = value; }
		}

		public bool WidthCanGrow
		{
			get	{ return _WidthCanGrow; }
			set	{ _WidthCanGrow = value; }
		}

		public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
		{

			return CreatePanel(gadget, _Name + "Panel", parameters);

		}
		
		public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
		{

			IWorkingAreaPanel panel = new DataSetPanel((DataSetGadget)gadget);

			panel.Name = name;
			panel.PreferredHeight = _PreferredHeight;
			panel.PreferredWidth = _PreferredWidth;
			panel.HeightCanGrow = _HeightCanGrow;
			panel.WidthCanGrow = _WidthCanGrow;
			
			XmlDocument mergeParametersDoc = null;
			// With an empty parameters string no document is built and the substitution loop below
			// is skipped, so the "@Name" placeholders stay in the expression.
			if (parameters != "")
			{

				mergeParametersDoc = new XmlDocument();
				mergeParametersDoc.LoadXml(parameters);

			}
			
			XmlNode addConfig = AdditionalConfiguration.Clone();
			addConfig.RemoveChild(addConfig.SelectSingleNode("General"));

			// Prefers a DataSet whose Id equals the provider's ToString value; otherwise
			// SelectSingleNode takes the first DataSet/Command in document order.
			XmlNode commandNode = addConfig.SelectSingleNode("DataSet[@Id='" + gadget.Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
			if (commandNode == null)
				commandNode = addConfig.SelectSingleNode("DataSet/Command");

			// The same lookup on the unmodified template supplies the expression, and the result
			// is written into the clone's node found above.
			XmlNode originalCommandNode = AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + gadget.Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
			if (originalCommandNode == null)
				originalCommandNode = AdditionalConfiguration.SelectSingleNode("DataSet/Command");
			string commandExpression = originalCommandNode.Attributes["Expression"].Value;
			
			if (originalCommandNode.SelectSingleNode("Parameters") != null)
			{
				if (mergeParametersDoc != null)
					foreach (XmlNode parameter in originalCommandNode.SelectNodes("Parameters/Parameter"))
					{
					
						string parameterName = parameter.Attributes["Name"].Value;
						string parameterValue = "";
						// The parameter is searched for anywhere in the parameters document; if it
						// is absent, its value is the empty string.
						XmlNode parameterSent = mergeParametersDoc.SelectSingleNode("//Parameter[@Name='" + parameterName + "']");
						if (parameterSent != null)
							parameterValue = parameterSent.Attributes["Value"].Value;
						
						parameterName = "@" + parameterName;
						
						string parameterExpression = parameter.Attributes["Expression"].Value;
					
						// A parameter with Required="false" and an empty value drops its
						// expression; in every other case the ValueMultiplicity attribute must
						// exist.
						if ((parameter.Attributes["Required"] != null) && (parameter.Attributes["Required"].Value.ToLower() == "false") && (parameterValue == ""))
							parameterExpression = "";
						else
							switch(parameter.Attributes["ValueMultiplicity"].Value.ToLower())
							{
								// The text before "[" is used for the first value and the text
								// inside the brackets for every later one. Expression "Code IN
								// (@[,@])" with value "{A},{B},{C}" gives prologue "Code IN (@",
								// filler ",@" and epilogue ")", which yields "Code IN (A,B,C)".
								// Without a bracket pair the prologue and filler are empty, so the
								// expression comes out unchanged with its "@" still in place.
								case "multiple":
									string[] Values = parameterValue.Split(new char[] {','});
									string prologueExpression = "", epilogueExpression = parameterExpression;
									string filler = "";
									int idx;
									idx = parameterExpression.IndexOf("[");
									if (idx >= 0)
									{
										int idx2 = parameterExpression.IndexOf("]" , idx);
										if (idx2 >= 0)
										{
											filler = parameterExpression.Substring(idx + 1, idx2 - idx - 1);
											prologueExpression = parameterExpression.Substring(0, idx);
											epilogueExpression = parameterExpression.Substring(idx2 + 1);
										}
									}
									parameterExpression = "";
									for (int i = 0; i < Values.Length; i++)
									{
										string val = Values[i];
										val = val.Replace("{","");
										val = val.Replace("}","");
										if (i == 0)
											parameterExpression += prologueExpression.Replace("@",val);
										else
											parameterExpression += filler.Replace("@",val);
									}
									parameterExpression += epilogueExpression;
									break;
								// The first two "@" take the first and second values, with braces
								// removed, so "D BETWEEN '@' AND '@'" with "{X},{Y}" gives "D
								// BETWEEN 'X' AND 'Y'"; an expression with fewer than two "@"
								// becomes empty.
								case "range":
									Values = parameterValue.Split(new char[] {','});
									prologueExpression = "";
									idx = parameterExpression.IndexOf("@");
									if (idx >= 0)
									{
										int idx2 = parameterExpression.IndexOf("@", idx+1);
										if (idx2 >= 0)
										{
											string val = Values[0];
											val = val.Replace("{","");
											val = val.Replace("}","");
											prologueExpression = parameterExpression.Substring(0, idx) + val;
											prologueExpression += parameterExpression.Substring(idx + 1, idx2 - idx - 1);
											// One value (or none) is a range from that value to itself
											val = Values[Values.Length > 1 ? 1 : 0];
											val = val.Replace("{","");
											val = val.Replace("}","");
											
											prologueExpression += val + parameterExpression.Substring(idx2 +1) ;
										}
									}
									parameterExpression = prologueExpression;
									break;
								default:
									// For a single value every "@" takes the raw value, braces
									// included.
									parameterExpression = parameterExpression.Replace("@",parameterValue);
									break;
							}

						// Every occurrence of "@Name" in the command is replaced by the expression
						// built for it.
						commandExpression = commandExpression.Replace(parameterName,parameterExpression);

					}
			}

			// Writes into the clone only; the chosen command node must carry an Expression
			// attribute.
			commandNode.Attributes["Expression"].Value = commandExpression;

			((DataSetPanel)panel).AdditionalConfiguration = addConfig;

			return panel;
		
		}

		public void Dispose()
		{

		}
		
		#endregion
	}
}
