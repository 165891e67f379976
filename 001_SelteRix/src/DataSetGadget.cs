/*
 * Builds an HTML dashboard panel from a data set and keeps it current. Load reads the panel's XML
 * configuration (query command, cache frequency, which views exist) and subscribes to the
 * SendDataSetData event. Run hooks up the cache and frame events and fires the first
 * RequestDataSetData. When the reply for this panel arrives, a worker thread picks a page
 * template, fills its placeholders with chart, table and menu markup, writes the page to a
 * temporary UTF-8 file and has the panel load it. When the page has loaded, LoadingCompleted
 * deletes the file, ends the thread, signals the end of loading and reports any stored error, so
 * the error, file path and sorter fields are shared between the worker thread and these callbacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Threading;
using System.Data;
using System.IO;
using System.Net;

namespace SelteRix
{
    /// <summary>
    /// This gadget builds a panel based on a data set.
    /// 
    /// The data set is obtained with a command that is read from the panel configuration.
    /// 
    /// It uses an html template to create a HTML page with a graphical chart and/or a table (tablesorter).
    /// 
    /// </summary>
    public class DataSetGadget : GenericGadget
    {
        public delegate void OnLoadDataSetData();
        public delegate void OnLoadDataSetSettings();
        /// <summary>
        /// Raised by RefreshContent just before each data request; the matching EndBackgroundLoad
        /// is raised by LoadingCompleted once the page has loaded. Both pass the panel.
        /// </summary>
        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;
        public override event OnRaiseException RaiseException;

        /// <summary>
        /// Path of the page most recently written by BuildDataSetData; LoadingCompleted deletes
        /// that file.
        /// </summary>
        private string _TemporaryFile              = "";
        private EventBroker _Events;
        private DataSetGadgetDataAdapter _DataAdapter = null;
        /// <summary>
        /// Non-null from the moment a reply starts a build until LoadingCompleted runs, so
        /// OnSendDataSetData can tell that an earlier build still has to be wound up.
        /// </summary>
        private Thread _LoadDataSetThread             = null;
        private DataSetPanel _Panel;
        /// <summary>
        /// Error from the data request or from building the page; written on the worker thread,
        /// reported by LoadingCompleted and cleared by Run.
        /// </summary>
        private DataSetGadgetException _DataException = null;
        private Cache _Cache                          = null;
        /// <summary>
        /// Set by a cache-driven refresh and passed as RefreshingContent in the next request;
        /// LoadingCompleted resets it.
        /// </summary>
        private bool _RefreshingContents              = false;
        /// <summary>
        /// These three flags are set in Load from whether the ChartView, ListView and MenuLinks
        /// nodes exist. They choose the template name and which placeholders are filled.
        /// </summary>
        private bool _HasChartView                    = false;
        private bool _HasListView                     = false;
        private bool _HasMenuLinks                    = false;
        private string _DataSetCommand;
        private string _JavascriptData;
        private bool _Disposing                       = false;
        /// <summary>
        /// Sorter entries keyed by zero-based column position. The sorted list keeps them in column
        /// order, and an entry is added only the first time a position is seen, so the first type
        /// recorded for a column stays.
        /// </summary>
        private SortedList<int, string> _JavascriptSorters = new SortedList<int, string>();

        public DataSetGadget() : base("DataSetGadget")
        {
            _LoadDataSetThread                 = null;
            _RefreshingContents                = false;
            _Disposing                         = false;
        }

        /// <summary>
        ///  The Cache object of the panel.
        ///  Only usable after the Load() method has been called.
        /// </summary>
        internal Cache Cache
        {
            get
            {
                return _Cache;
            }
        }

        /// <summary>
        /// The command that is used to obtain the data set data.
        /// Only usable after the Load() method has been called.
        /// </summary>
        internal string DataSetCommand
        {
            get
            {
                return _DataSetCommand;
            }
        }

        /// <summary>
        /// Is called when the HTML panel has been loaded.
        /// </summary>
        public void LoadingCompleted()
        {
            // Once a page has been shown, the data adapter created in Load is released.
            if(_DataAdapter != null)
                _DataAdapter.Dispose();

            // Deleting the temporary page is best effort; a failure here must not stop the events
            // below from being raised.
            try
            {
                File.Delete(_TemporaryFile);
            }
            catch (Exception)
            {
                // ignore exceptions
            }

            // Ends the worker if it is still running and clears the reference, which tells
            // OnSendDataSetData that no build is pending. A load notice that comes after
            // OnSendDataSetData has already wound the build up finds no worker.
            if (_LoadDataSetThread != null)
                _LoadDataSetThread.Abort();
            _LoadDataSetThread = null;

            // The end of loading is signalled before any error, so listeners see the load finish
            // first.
            if (EndBackgroundLoad != null)
                EndBackgroundLoad(_Panel);

            // Errors reach listeners only here, after a page has loaded. Error paths in
            // BuildDataSetData load about:blank so that this still runs.
            if (_DataException != null &&  RaiseException != null)
            {
                RaiseException(_Panel, _DataException);
            }
            _RefreshingContents = false;
        }

        /// <summary>
        /// Execute a command associated with a link.
        /// The CommandId of the command will be take from the
        /// XML definition of the link.
        /// </summary>
        /// <param name="linkCaption">The caption of the link, used to identify the link in case of errors.</param>
        /// <param name="commandData">The Data to attach to the command.</param>
        public void Execute(string linkCaption, string commandData)
        {
            // CommandId is left empty and nothing runs here; the arguments go to the event broker
            // as an "Execute" event with the panel as sender.
            ExecuteEventArgs args = new ExecuteEventArgs();
            args.LinkCaption      = linkCaption;
            args.CommandId        = "";
            args.CommandData      = commandData;
            _Events.FireEvent("Execute", _Panel, args);
        }

        #region Events

        /// <summary>
        /// This events handler is called only be one DataSet gadget.
        /// It will create a thread that will generate all the data
        /// that is needed to setup the panel frame (and child controls).
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArguments"></param>
        private void OnSendDataSetData(object sender, EventArgs eventArguments)
        {
            // Every gadget subscribes to this broadcast event, so replies meant for other panels
            // are skipped.
            DataSetDataArgs args = (DataSetDataArgs)eventArguments;
            if (args.RecipientPanel.Equals(_Panel))
            {
                // A reply came while an earlier build has not been wound up. LoadingCompleted
                // aborts that thread, deletes its file and reports its error before the new build
                // starts.
                if (_LoadDataSetThread != null)
                {
                    LoadingCompleted();
                }

                // The page is built on its own thread so the event handler returns at once; the
                // reply arguments are the thread parameter.
                _LoadDataSetThread = new Thread(new ParameterizedThreadStart(BuildDataSetData));
                _LoadDataSetThread.Start(args);
            }
        }

        private void BuildDataSetData(object eventArguments)
        {
            // An error from the data request is kept for LoadingCompleted to report. Unless its
            // Data holds the "TemporaryException" key, the page is blanked and nothing is built;
            // with that key, the delivered data set is still rendered.
            DataSetDataArgs args = (DataSetDataArgs)eventArguments;
            _DataException = (DataSetGadgetException)args.DataException;
            if (_DataException != null)
            {
                if (!_DataException.Data.Contains(WorkingAreaShell.RecoverableExceptionId))
                {
                    _Panel.LoadDataSetDocument("about:blank");
                    return;
                }
            }

            DataSet clientData = args.DataSet;
            string html        = "";
            string chartView   = "";
            string listView    = "";
            string linksView   = "";
            TextReader src     = null;
            _JavascriptData              = "";

            try
            {
                // create html to show html panel
                string htmlTemplate      = "Template.htm.template";
                string typeOfChart       = "";
                if (clientData.Tables.Count == 0 ||clientData.Tables[0].Rows.Count == 0)
                {
                    htmlTemplate = "NoData" + htmlTemplate;
                }
                else
                {
                    if (_HasListView)
                        htmlTemplate = "List" + htmlTemplate;
                    if (_HasChartView)
                    {
                        // The chart type goes into @ChartType exactly as configured;
                        // BuildChartView compares it in lower case. A missing ChartType attribute
                        // ends up in the general catch below.
                        typeOfChart = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView").Attributes["ChartType"].Value;
                        htmlTemplate = "Chart" + htmlTemplate;
                    }

                    // Both builders wrap their own failures in DataSetGadgetException, which the
                    // first catch below handles.
                    if (_HasChartView)
                        chartView = BuildChartView(clientData);
                    if (_HasListView)
                        listView = BuildListView(clientData);
                }

                // Menu links are built even when the data set is empty, so the NoData template can
                // show them too.
                if (_HasMenuLinks)
                {
                    linksView = BuildMenuLinks();
                }

                // Templates are read from the gadget's folder under the common working area files
                // path.
                src                   = new StreamReader(Path.Combine(WorkingAreaShell.CommonWorkingAreaFilesPath, _Name + "\\" + htmlTemplate));
                string line           = "";
                string [] headers;

                // BuildListView has already run and filled the sorter list. Its entries are joined
                // into a tablesorter "headers" option such as ", headers: {0:{sorter:
                // 'my_datetime'}, 2:{sorter: 'my_currency'}}", which replaces the text
                // BuildListView appended to _JavascriptData.
                if (_JavascriptSorters.Count > 0)
                {
                    headers = new string[_JavascriptSorters.Values.Count];
                    _JavascriptSorters.Values.CopyTo(headers, 0);
                    _JavascriptData = ", headers: {" + string.Join(", ", headers) + "}";
                }
                else
                {
                    _JavascriptData = "";
                }

                while ((line = src.ReadLine()) != null)
                {
                    // @Path becomes the template folder with forward slashes, for example C:\A\B
                    // becomes C:/A/B, so the page can refer to files beside its template.
                    line = line.Replace("@Path", Path.Combine(WorkingAreaShell.CommonWorkingAreaFilesPath, _Name).Replace('\\', '/'));
                    // Chart and list placeholders are replaced only when that view is configured;
                    // otherwise they stay in the text unchanged.
                    if (_HasChartView)
                    {
                        line = line.Replace("@ChartView", chartView);
                        line = line.Replace("@ChartType", typeOfChart);
                    }
                    if (_HasListView)
                    {
                        line = line.Replace("@Javascript", _JavascriptData);
                        line = line.Replace("@ListView", listView);
                    }

                    // @MenuLinks is always replaced, with an empty string when there are no links.
                    line = line.Replace("@MenuLinks", linksView);

                    // find resource
                    int startResource = line.IndexOf("@Resource:");
                    if (startResource >= 0)
                    {
                        int resourceId        = int.Parse(line.Substring(startResource + 10, 5));
                        string resourceString = WorkingAreaShell.Localization.GetResourceString((WorkingAreaShell.LocalizationResourceIds) resourceId);
                        line = line.Replace("@Resource:" + resourceId.ToString(), resourceString);
                    }


                    // Lines are joined without their line breaks.
                    html += line;
                }
                src.Close();

                // Each build writes a new, uniquely named temporary file; its path is kept so
                // LoadingCompleted can delete it.
                _TemporaryFile = Path.GetTempFileName();
                TextWriter tw = new StreamWriter(_TemporaryFile, false, Encoding.UTF8);

                tw.Write(html);

                tw.Close();

                // The panel loads the page by file URL; when that load finishes, LoadingCompleted
                // is called.
                _Panel.LoadDataSetDocument("file://" + _TemporaryFile);
            }
            catch (DataSetGadgetException ex)
            {
                // Failures raised by the view builders get a build-panel message. Any other
                // failure, such as a missing template or a bad resource id, is wrapped twice: an
                // inner preparing-view message inside an outer viewing message. Either way a blank
                // page is loaded so the error is still reported.
                _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingDataSetPanel), ex);
                _Panel.LoadDataSetDocument("about:blank");
            }
            catch (Exception ex)
            {
                // A line that fails, such as a bad resource id, would leave the template open.
                if (src != null)
                    src.Close();
                Exception inner = new Exception(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorPreparingDataSetPanelView), ex);
                _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorViewingDataSetPanel), inner);
                _Panel.LoadDataSetDocument("about:blank");
            }
        }

        /// <summary>
        /// Turns a cell value into display text. Numbers are recognised by type name, so only
        /// Decimal, Double, Single and Int32 get number formatting; other types except DateTime
        /// keep their ToString text.
        /// </summary>
        private string FormatValue(object value, Type valueType, string formatSpecifier)
        {
            string result              = value.ToString();
            string[] validNumberTypes  = {"Decimal", "Double", "Single", "Int32"};
            double doubleValue;
            if (Array.IndexOf(validNumberTypes, valueType.Name) >= 0)
            {
                // An empty value, such as DBNull, counts as zero for number columns, so charts and
                // tables show "0" for it.
                if (result == "")
                    result = "0";

                if (formatSpecifier != "" && double.TryParse(result, out doubleValue))
                {
                    bool mask          = false;
                    // A specifier in brackets formats like the plain one but shows "&nbsp;" for
                    // zero. For example, "[N2]" turns 0 into "&nbsp;" and 1234.5 into its N2 text,
                    // while "N2" turns 0 into its N2 text. Without a specifier, the number keeps
                    // its ToString text.
                    if (formatSpecifier.StartsWith("[") && formatSpecifier.EndsWith("]"))
                    {
                        formatSpecifier = formatSpecifier.Substring(1, formatSpecifier.Length -2);
                        mask            = (doubleValue == 0);
                    }
                    if (!mask)
                    {
                        result          = doubleValue.ToString(formatSpecifier);
                    }
                    else
                    {
                        result          = "&nbsp;";
                    }
                }
            }
            else
            {
                // Dates are parsed back from their text and shown with the specifier, or as a
                // short date when there is none; unparsable text is left as it is.
                if (valueType.Name == "DateTime")
                {
                    DateTime dateTime;
                    if (DateTime.TryParse(result, out dateTime))
                    {
                        if (formatSpecifier != "")
                        {
                            result = dateTime.ToString(formatSpecifier);
                        }
                        else
                        {
                            result = dateTime.ToShortDateString();
                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Build a special <see cref="string"/> that contains all the data for the charts.
        /// This string will be serialized to the javascript array that is needed to build the chart.
        /// </summary>
        /// <param name="clientData">The row that are returned by the query/adaptor.</param>
        private string BuildChartView(DataSet clientData)
        {
            // Produces one line per row, each starting with "\n": the category, then ";value" for
            // each comma-separated value field. For example, category "Jan" with fields "Sales,
            // Cost" holding 1234,5 and 10 gives "\nJan;1234.5;10". Commas are replaced with dots
            // so decimal commas become points.
            string result = "";
            try
            {
                XmlNode chartView = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView");
                string chartType  = chartView.Attributes["ChartType"].Value.ToLower();
                if (chartView != null)
                {
                    // get the nodes that describe the chart data
                    XmlNode categories   = chartView.SelectSingleNode("Categories");
                    XmlNode values       = chartView.SelectSingleNode("Values");
                    XmlNode descriptions = chartView.SelectSingleNode("Descriptions");
                    XmlNode series       = chartView.SelectSingleNode("Series");

                    string categoryField    = categories.Attributes["Field"].Value;
                    string valueFields      = values.Attributes["Field"].Value;
                    string descriptionField = "";
                    if (descriptions != null)
                    {
                        descriptionField = descriptions.Attributes["Field"].Value;
                    }

                    result       = "";
                    // With a Series node, the rows are pivoted by BuildMultiSeriesChartData
                    // instead.
                    if (series != null)
                    {
                        // need to reorganize the data differently when the chart has series
                        result = BuildMultiSeriesChartData(clientData);
                    }
                    else
                    {
                        foreach (DataRow row in clientData.Tables[0].Rows)
                        {
                            string[] valueFieldNames = valueFields.Split(',');
                            result += "\n";

                            //**********************************
                            //  Build the category
                            //**********************************
                            string categoryString = FormatValue(row[categoryField], clientData.Tables[0].Columns[categoryField].DataType, categories.Attributes["Format"]==null?"":categories.Attributes["Format"].Value);
                            result += categoryString;

                            //**********************************
                            //  Loop trough the value fields
                            //**********************************
                            foreach (string valueFieldName in valueFieldNames)
                            {
                                result           += ";";

                                string fieldName   = valueFieldName.Trim();
                                string valueString = FormatValue(row[fieldName], clientData.Tables[0].Columns[fieldName].DataType, values.Attributes["Format"]==null?"":values.Attributes["Format"].Value);
                                result           += valueString.Replace(',', '.');
                            }

                            // Pie charts with a description field get three empty fields and then
                            // the description, as in "\nJan;10;;;;Sales".
                            if (chartType == "pie" && descriptionField != "")
                            {
                                result = result + ";;;;" + row[descriptionField].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unknown column or a missing Field attribute, becomes a
                // DataSetGadgetException with a localized message for BuildDataSetData to report.
                result = "";
                throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingChartView), ex);
            }
            return result;
        }

        /// <summary>
        /// Pivots rows of category, series and value into one line per category, with one value per
        /// series in the order the series were first seen. Here the Values Field attribute must
        /// name a single column.
        /// </summary>
        private string BuildMultiSeriesChartData(DataSet clientData)
        {
            XmlNode chartView = _Panel.AdditionalConfiguration.SelectSingleNode("ChartView");

            // get the nodes that describe the chart data
            XmlNode categories   = chartView.SelectSingleNode("Categories");
            XmlNode values       = chartView.SelectSingleNode("Values");
            XmlNode descriptions = chartView.SelectSingleNode("Descriptions");
            XmlNode series       = chartView.SelectSingleNode("Series");

            string categoryField    = categories.Attributes["Field"].Value;
            string valueField       = values.Attributes["Field"].Value.Trim();
            string descriptionField = "";

            if (descriptions != null)
            {
                descriptionField = descriptions.Attributes["Field"].Value;
            }

            string seriesField  = "";

            if (series != null)
                seriesField     = series.Attributes["Field"].Value;

            // Maps each formatted category to a map of series to formatted value; allSeries holds
            // each series name once, in the order first met.
            Dictionary<string, Dictionary<string, string>> chartData = new Dictionary<string, Dictionary<string, string>>();
            List<string> allSeries = new List<string>();

            foreach (DataRow row in clientData.Tables[0].Rows)
            {
                string categoryString                      = FormatValue(row[categoryField], clientData.Tables[0].Columns[categoryField].DataType, categories.Attributes["Format"] == null ? "" : categories.Attributes["Format"].Value);

                if (!chartData.ContainsKey(categoryString))
                {
                    chartData.Add(categoryString, new Dictionary<string, string>());
                }

                string seriesString = FormatValue(row[seriesField], clientData.Tables[0].Columns[seriesField].DataType, "");

                string valueString  = FormatValue(row[valueField], clientData.Tables[0].Columns[valueField].DataType, values.Attributes["Format"]==null?"":values.Attributes["Format"].Value);
                valueString         = valueString.Replace(',', '.');
                // Each category and series pair must occur only once: a duplicate makes Add throw,
                // and BuildChartView then reports the whole chart as failed.
                chartData[categoryString].Add(seriesString, valueString);
                if (!allSeries.Contains(seriesString))
                    allSeries.Add(seriesString);
            }

            // Fills gaps so every category has every series. The filler is FormatValue of an empty
            // string: "0" for number columns, empty otherwise. For example, rows (Jan,A,5),
            // (Jan,B,3), (Feb,A,7) give "\nJan;5;3\nFeb;7;0".
            foreach (string seriesItem in allSeries)
            {
                // check if the series exists for each category
                // if not add it with a 0 as value
                foreach (string category in chartData.Keys)
                {
                    if (!chartData[category].ContainsKey(seriesItem))
                    {
                        string emptyValue = FormatValue("", clientData.Tables[0].Columns[valueField].DataType, "");
                        // category doesn't contain this series
                        // add it with a null (or 0) value
                        chartData[category].Add(seriesItem, emptyValue);
                    }
                }
            }

            string result = "";

            // good. Now the we have an array for it, with the series sorted
            // we can build the dataset
            foreach (string category in chartData.Keys)
            {
                result       += "\n";

                result       += category;

                foreach (string seriesName in allSeries)
                {
                    result   += ";" + chartData[category][seriesName];
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the sortable HTML table: one header cell per configured Column node, then one
        /// body row per data row, using the same columns in the same order.
        /// </summary>
        private string BuildListView(DataSet clientData)
        {
            string result = "";
            try
            {
                XmlNode listView = _Panel.AdditionalConfiguration.SelectSingleNode("ListView");
                if (listView != null)
                {

                    // build the table to view the client data
                    result            = "<div class=\"tablesorterContainer\"><table id=\"DataTable\" class=\"tablesorter\" cellpadding=\"0\" cellspacing=\"0\">\n";
                    result           += "<thead>\n";
                    result           += "<tr>";

                    // build the table header
                    XmlNodeList columns = listView.SelectNodes("Columns/Column");
                    foreach (XmlNode column in columns)
                    {
                        string header = column.Attributes["Field"].Value;
                        if (column.Attributes["Title"] != null)
                            header    = column.Attributes["Title"].Value;

                        string width = "";
                        if (column.Attributes["Width"] != null)
                            width     = column.Attributes["Width"].Value;

                        string align = "";
                        if (column.Attributes["TitleAlignment"] != null)
                            align     = column.Attributes["TitleAlignment"].Value;

                        // The header cell itself is always left-aligned, and TitleAlignment
                        // applies to the inner div. Width and alignment that are not configured
                        // are written as empty attributes.
                        result       = result + "<th style=\"text-align: left;\" width=\"" + width + "\"><div  align=\"" + align + "\">" + header + "</div></th>";
                    }
                    result += "</tr>\n";
                    result += "</thead>\n<tbody>\n";

                    foreach (DataRow row in clientData.Tables[0].Rows)
                    {
                        // j is the column position within the row; it restarts for every row and
                        // keys the sorter entries.
                        int j     = 0;
                        result   += "<tr>";
                        foreach (XmlNode column in columns)
                        {
                            string columnFormat = "";
                            if (column.Attributes["Format"] != null)
                                columnFormat     = FormatValue(row[column.Attributes["Field"].Value], clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType, column.Attributes["Format"].Value);
                            else
                                columnFormat     = FormatValue(row[column.Attributes["Field"].Value], clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType, "");

                            // Cell text is HTML-encoded, except the "&nbsp;" marker from
                            // FormatValue, which has to stay markup to show as a blank cell.
                            if (columnFormat != "&nbsp;")
                                columnFormat     = WebUtility.HtmlEncode(columnFormat);

                            // Date columns get the 'my_datetime' sorter and any other non-string
                            // type gets 'my_currency'; strings get no entry. Text appended to
                            // _JavascriptData here is replaced later in BuildDataSetData.
                            if (clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType.FullName == "System.DateTime")
                            {
                                if (!_JavascriptSorters.ContainsKey(j))
                                {
                                    _JavascriptSorters.Add(j, j.ToString() + ":{sorter: 'my_datetime'}");
                                }
                                _JavascriptData = _JavascriptData + "," + j.ToString() + ":{sorter: 'my_datetime'}";
                            }
                            else if (clientData.Tables[0].Columns[column.Attributes["Field"].Value].DataType.FullName != "System.String")
                            {
                                if (!_JavascriptSorters.ContainsKey(j))
                                {
                                    _JavascriptSorters.Add(j, j.ToString() + ":{sorter: 'my_currency'}");
                                }
                                _JavascriptData = _JavascriptData + "," + j.ToString() + ":{sorter: 'my_currency'}";
                            }

                            string alignment = "";
                            if (column.Attributes["Alignment"] != null)
                                alignment = column.Attributes["Alignment"].Value;

                            string link = "";
                            if (column.Attributes["Link"] != null)
                                link = column.Attributes["Link"].Value;

                            // Without a Link attribute the cell is plain text; with one, the cell
                            // becomes a command link.
                            if(link == "")
                            {
                                result = result + "<td align=\"" + alignment + "\">" +  columnFormat + "</td>";
                            }
                            else
                            {
                                // build the command link, with its arguments
                                string linkString = link;
                                // "@Name" tokens in the link are first replaced by that column's
                                // trimmed, HTML-encoded value in this row; any "@" still left then
                                // becomes this cell's own value. For example, "Open(@Number)" with
                                // Number " 42 " gives "Open(42)".
                                if (linkString.IndexOf('@') >= 0)
                                {
                                    // this arguments could be names of the columns
                                    foreach (DataColumn argument in clientData.Tables[0].Columns)
                                    {
                                        string argumentMask = "@" + argument.ColumnName;
                                        if (linkString.IndexOf(argumentMask) >= 0)
                                        {
                                            linkString = linkString.Replace(argumentMask, WebUtility.HtmlEncode(row[argument.ColumnName].ToString().Trim()));
                                        }
                                    }

                                    // or just the value of the current row
                                    if (linkString.IndexOf("@") >= 0)
                                    {
                                        linkString = linkString.Replace("@", WebUtility.HtmlEncode(row[column.Attributes["Field"].Value].ToString().Trim()));
                                    }
                                }


                                // Command links use the same scheme prefix as the menu links.
                                result = result + "<td align=\"" + alignment + "\"><a href=\"sage:"  + linkString + "\">" + columnFormat + "</a></td>";
                            }

                            j++;
                        }

                        result  += "</tr>\n";
                    }

                    result += "</tbody>\n</table></div>\n";
                }
            }
            catch (Exception ex)
            {
                result = "";
                throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingListView), ex);
            }

            return result;
        }

        /// <summary>
        /// Writes one link row per MenuLinks/MenuLink node, using its Command and Title; a node
        /// missing either attribute fails the whole menu with a localized error.
        /// </summary>
        private string BuildMenuLinks()
        {
            string result = "";
            try
            {
                XmlNodeList menuLinks = _Panel.AdditionalConfiguration.SelectNodes("MenuLinks/MenuLink");
                if (menuLinks != null)
                {
                    if (menuLinks.Count > 0)
                    {
                        result += "<table style=\"border: 0px; width: 100%; \">";

                        foreach (XmlNode menuLink in menuLinks)
                        {
                            result += "<tr><td><a style=\"font-family: Arial; font-size: 11;\" href=\"sage:" + menuLink.Attributes["Command"].Value + "\">" + menuLink.Attributes["Title"].Value + "</a></td></tr>";
                        }
                        result += "</table>";
                    }
                }
            }
            catch (Exception ex)
            {
                result = "";
                throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorBuildingLinksView), ex);
            }

            return result;
        }

        /// <summary>
        /// Leaves the text null when there is no cache or it has never updated (LastUpdate is
        /// MinValue). Otherwise it gives the localized last-updated text, the time as "dd-MM-yyyy
        /// HH:mm", a full stop and line break, then the cache's NextUpdateIn text.
        /// </summary>
        private void PanelFrame_RequestCacheInformation(out string cacheInformation)
        {
            cacheInformation           = null;
            if (_Cache != null)
            {
                DateTime lastUpdated   = _Cache.LastUpdate;
                if (lastUpdated > DateTime.MinValue)
                {
                    cacheInformation   = WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.LastUpdated) + " " + lastUpdated.ToString("dd-MM-yyyy HH:mm") + ".\n";
                    cacheInformation  += _Cache.NextUpdateIn;
                }
            }
        }

        private void PanelFrame_RequestPanelInformation(out string panelInformation)
        {
            // This gadget never supplies panel information.
            panelInformation               = null;
        }

        /// <summary>
        /// Fires the event that will set of the action to calculate the data
        /// that needs to be shown in the Panel Frame (and controls).
        /// 
        /// Is either called by the cache management service or the user explicitly 
        /// </summary>
        private void RefreshContent()
        {
            // Only the refresh flag goes with the request; the data comes back through the
            // SendDataSetData event, which Load has already subscribed to OnSendDataSetData.
            if (StartBackgroundLoad != null)
                StartBackgroundLoad(_Panel);

            DataSetDataArgs args           = new DataSetDataArgs();
            args.RefreshingContent         = _RefreshingContents;
            _Events.FireEvent("RequestDataSetData", _Panel, args);
        }

        /// <summary>
        /// Is called by the refresh method of cache management service.
        /// </summary>
        /// <param name="sender">The cache object that is now refreshing.</param>
        private void Cache_Refresh(Cache sender)
        {
            // Marks the coming request as a cache refresh; LoadingCompleted clears the mark.
            _RefreshingContents            = true;
            RefreshContent();
        }

        private void PanelFrame_RefreshCachedData()
        {
            // A user refresh goes through the cache instead of calling RefreshContent directly.
            _Cache.DoRefresh();
        }

        #endregion



        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel                         = (DataSetPanel) panel;

            string updateFrequency         = null;
            _DataSetCommand                = "";

            try
            {
                XmlNode dataSetConfig = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + _Shell.Context.CompanyInfo.ClientDataProvider + "']/Command");
                if (dataSetConfig == null)
                    dataSetConfig = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet/Command");
                _DataSetCommand            = dataSetConfig.Attributes["Expression"].Value;
                _DataSetCommand            = _DataSetCommand.Replace("@Year", _Shell.Context.CompanyInfo.CurrentYear.ToString());
            }
            catch (Exception)
            {
                // A missing command node or Expression attribute leaves the command empty rather
                // than failing the load.
                _DataSetCommand            = "";
            }

            // "//" searches from the document root, so the first Cache element anywhere in the
            // loaded document supplies the update frequency; without one, the cache gets null.
            if (_Panel.AdditionalConfiguration.SelectSingleNode("//Cache") != null)
            {
                // search for a specific update frequency on this document only.
                updateFrequency            = _Panel.AdditionalConfiguration.SelectSingleNode("//Cache").Attributes["UpdateFrequency"].Value;
            }
            _Cache                         = new Cache(_Panel, updateFrequency, true);

            _DataAdapter                   = new DataSetGadgetDataAdapter(_Shell, _Panel);

            _HasChartView                  = !(_Panel.AdditionalConfiguration.SelectSingleNode("ChartView") == null);
            _HasListView                   = !(_Panel.AdditionalConfiguration.SelectSingleNode("ListView") == null);
            _HasMenuLinks                  = !(_Panel.AdditionalConfiguration.SelectSingleNode("MenuLinks") == null);

            // The reply handler is subscribed here, before Run fires the first request, so the
            // reply is not missed.
            _Events                        = (EventBroker)_Shell.Services["Events"];
            _Events.SubscribeEvent("SendDataSetData", OnSendDataSetData);
            _Events.PublishEvent("RequestDataSetData");
        }

        /// <summary>
        /// Clears the previous error, connects the cache and frame events, registers the cache with
        /// the cache manager, then starts the first load.
        /// </summary>
        public override void Run(IWorkingAreaPanel panel)
        {
            _DataException                        = null;
            _Cache.Refresh                       += Cache_Refresh;
            ((PanelFrame)_Panel.Frame).RequestCacheInformation += PanelFrame_RequestCacheInformation;
            ((PanelFrame)_Panel.Frame).RequestPanelInformation += PanelFrame_RequestPanelInformation;
            ((PanelFrame)_Panel.Frame).RefreshCachedData       += PanelFrame_RefreshCachedData;


            ((CacheManager)_Shell.Services["Cache"]).RegisterCache(_Cache);

            RefreshContent();
        }

        /// <summary>
        /// Releases the adapter, aborts any build in progress, and takes the cache out of the
        /// manager before disposing it.
        /// </summary>
        public override void Dispose()
        {
            _Disposing                     = true;
            if (_DataAdapter != null)
                _DataAdapter.Dispose();

            if (_LoadDataSetThread != null)
            {
                _LoadDataSetThread.Abort();
            }

            if (_Cache != null)
            {
                ((CacheManager)_Shell.Services["Cache"]).UnregisterCache(_Cache);
                _Cache.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// Looks for "&lt;prefix&gt;.&lt;gadget name&gt;.xml" in the gadget's folder under the base
        /// files path, first with the application prefix and then with ApplicationPrefix(""). The
        /// file's signature is validated before it is loaded, and when neither file exists no
        /// templates are added.
        /// </summary>
        public override void LoadPanelTemplatesConfiguration()
        {
            string configurationFileIdentifier = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string path                        = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
            string filePath                    = System.IO.Path.Combine(path, _Name + "\\" + configurationFileIdentifier + "." + _Name + ".xml");

            if (!File.Exists(filePath))
            {
                configurationFileIdentifier    = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                path                           = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                filePath                       = System.IO.Path.Combine(path, _Name + "\\" + configurationFileIdentifier + "." + _Name + ".xml");
            }

            if (File.Exists(filePath))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(filePath, configurationFileIdentifier);
                XmlDocument xmlPanelTemplates  = new XmlDocument();
                xmlPanelTemplates.Load(filePath);


                // Each PanelTemplate becomes a template with its size and growth settings from
                // General. Its whole node becomes AdditionalConfiguration, which Load and the
                // builders query for DataSet, ChartView, ListView and MenuLinks. Missing or
                // non-numeric sizes throw here.
                foreach (XmlNode panelTemplate in xmlPanelTemplates.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
                {
                    string name                             = panelTemplate.Attributes["Id"].Value;
                    XmlNode configuration                   = panelTemplate.SelectSingleNode("General");
                    int height                              = Int32.Parse(configuration.Attributes["Height"].Value);
                    int width                               = Int32.Parse(configuration.Attributes["Width"].Value);
                    bool heightCanGrow                      = Boolean.Parse(configuration.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow                       = Boolean.Parse(configuration.Attributes["WidthCanGrow"].Value);

                    DataSetPanelTemplate template           = new DataSetPanelTemplate();
                    template.PreferredHeight                = height;
                    template.PreferredWidth                 = width;
                    template.HeightCanGrow                  = heightCanGrow;
                    template.WidthCanGrow                   = widthCanGrow;
                    template.Name                           = name;
                    template.AdditionalConfiguration        = panelTemplate;

                    _Templates.Add(template);
                }
            }

            // Makes sure the shared Semaphor service exists and starts with all signals cleared.
            if (!_Shell.Services.Exists("Semaphor"))
            {
                _Shell.Services.AddNew<Semaphor>("Semaphor");
            }
            ((Semaphor)_Shell.Services["Semaphor"]).ClearAllSignals();
        }
    }
}
