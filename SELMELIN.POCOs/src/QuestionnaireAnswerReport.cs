/*
 * Report model for one questionnaire answer: a header with user and answer info, and a body of
 * sections, each listing its question answers, plus generated tasks. The default constructors
 * create empty child objects so a report can be filled piece by piece, while the other
 * constructors store ready parts as given. The main logic is FormattedAnswer, which turns the
 * stored raw answer into display text or HTML by question type and caches the result. A small
 * helper bundles language, page ids and a translator.
 */
using Binarytree.Data.Mapping;
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities.Translation;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Text.RegularExpressions;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
	public class QuestionnaireAnswerReport
	{
		public QuestionnaireAnswerReportHeader ReportHeader { get; set; }
		public QuestionnaireAnswerReportBody ReportBody { get; set; }

		/// <summary>
		/// Creates an empty header and body, and each of these builds its own empty children.
		/// </summary>
		public QuestionnaireAnswerReport()
		{
			ReportHeader = new QuestionnaireAnswerReportHeader();
			ReportBody = new QuestionnaireAnswerReportBody();
		}

		/// <summary>
		/// Stores the given parts as they are, null included.
		/// </summary>
		public QuestionnaireAnswerReport(QuestionnaireAnswerReportHeader header, QuestionnaireAnswerReportBody body)
		{
			ReportHeader = header;
			ReportBody = body;
		}
	}

	#region Header 
	public class QuestionnaireAnswerReportHeader
	{
		public QuestionnaireAnswerReportHeaderUserInfo UserInfo { get; set; }
		public QuestionnaireAnswerReportHeaderAnswerInfo AnswerInfo { get; set; }		

		public QuestionnaireAnswerReportHeader()
		{
			UserInfo = new QuestionnaireAnswerReportHeaderUserInfo();
			AnswerInfo = new QuestionnaireAnswerReportHeaderAnswerInfo();
		}

		public QuestionnaireAnswerReportHeader(QuestionnaireAnswerReportHeaderUserInfo userInfo, QuestionnaireAnswerReportHeaderAnswerInfo answerInfo)
		{
			UserInfo = userInfo;
			AnswerInfo = answerInfo;
		}
	}
	public class QuestionnaireAnswerReportHeaderUserInfo
	{
		public string username { get; set; }
		public string employee_code { get; set; }
		public string full_name { get; set; }
	}
	public class QuestionnaireAnswerReportHeaderAnswerInfo
	{
		public int questionnaire_answer_id { get; set; }
		public string relative_team_description { get; set; }
		public DateTime? finished_on { get; set; }
		public int answer_duration { get; set; }
		public decimal answer_user_score { get; set; }
		public decimal answer_max_score { get; set; }
	}
	#endregion Header
	
	#region Body
	public class QuestionnaireAnswerReportBody
	{
		public List<QuestionnaireAnswerReportSectionInfo> Sections { get; set; }
		public List<QuestionnaireAnswerReportTaskInfo> GeneratedTasks { get; set; }

		/// <summary>
		/// Only Sections is created here; GeneratedTasks stays null until set.
		/// </summary>
		public QuestionnaireAnswerReportBody()
		{
			Sections = new List<QuestionnaireAnswerReportSectionInfo>();
		}

		public QuestionnaireAnswerReportBody(List<QuestionnaireAnswerReportSectionInfo> sectionsInfo, List<QuestionnaireAnswerReportTaskInfo> generatedTasks)
		{
			Sections = sectionsInfo;
			GeneratedTasks = generatedTasks;
		}
	}
	public class QuestionnaireAnswerReportSectionInfo
	{
		public int section_id { get; set; }
		public string title { get; set; }

		public int section_user_score { get; set; }			// <- Η σύνολο που συγκέντρωσε ο χρήστης στο section
		public int section_max_score { get; set; }				// <- Το μέγιστο που μπορούσε να σημειώσει ο χρήστης στο section
		public List<QuestionnaireAnswerReportQuestionAnswerInfo> Answers { get; set; }
		
		/// <summary>
		/// Answers starts empty, so a section with no questions still yields an empty list.
		/// </summary>
		public QuestionnaireAnswerReportSectionInfo()
		{
			Answers = new List<QuestionnaireAnswerReportQuestionAnswerInfo>();
		}
	}
	public class QuestionnaireAnswerReportQuestionAnswerInfo
	{
		public int questionnaire_question_answer_id { get; set; }
		public int questionnaire_section_id { get; set; }
		public string question_description { get; set; }
		public string question_hint { get; set; }
		/// <summary>
		/// Protected, so in code only this class or a subclass can assign the raw answer that
		/// FormattedAnswer reads.
		/// </summary>
		protected string user_answer { get; set; }
		public int question_user_score { get; set; }		// <- Το σύνολο του ερωτήματος που συγκέντρωσε ο χρήστης
		public int question_max_score { get; set; }			// <- Το μέγιστο που μπορούσε να σημειώσει ο χρήστης στο ερώτημα

		public int question_type { get; set; }

		/// <summary>
		/// Cache for FormattedAnswer; null means it has not been computed yet.
		/// </summary>
		private string _formatted_answer { get; set; }
		/// <summary>
		/// Computes the display form once and keeps it in _formatted_answer. For SinglePoi,
		/// SingleUser, MultipleUser, MultipleMatrix and unknown types nothing is set, so the getter
		/// returns null and recomputes on every call. A blank multiple-choice answer also returns
		/// an empty string without caching it.
		/// </summary>
		public string FormattedAnswer
		{
			get
			{
				if (_formatted_answer == null)
				{
					switch ((QuestionType)question_type)
					{
						case QuestionType.SinglePoi:
						case QuestionType.SingleUser:
						case QuestionType.MultipleUser:
						case QuestionType.MultipleMatrix:
							break;
						case QuestionType.Presentation:
							_formatted_answer = string.Empty;
							break;
						case QuestionType.Text:
							_formatted_answer = WebUtility.HtmlEncode(user_answer);
							break;
						case QuestionType.MultipleMany:
						case QuestionType.MultipleSingle:
						case QuestionType.MultipleValue:
							string[] lineValues;
							// Raw multiple answers separate lines with "|~|" and label/value pairs
							// with "|@|". Both contain "|", which is regex alternation, so they
							// are first replaced by plain placeholder words and Regex.Split runs
							// on those.
							const string lineDelimiter = @"|~|";
							const string lineDelimiterRegex = @"Line~Delimiter";
							const string dataDelimiter = @"|@|";
							const string dataDelimiterRegex = @"Data~Delimiter";

							if (string.IsNullOrWhiteSpace(user_answer))
								return string.Empty;

							// This rewrites user_answer itself, so later reads see the placeholder
							// form.
							user_answer = user_answer.Replace(lineDelimiter, lineDelimiterRegex);
							user_answer = user_answer.Replace(dataDelimiter, dataDelimiterRegex);

							var userAnswerLinesArray = new List<string>(Regex.Split(user_answer, lineDelimiterRegex));
							var linesHtml = new List<string>();
							if (userAnswerLinesArray.Count == 0)
							{
								_formatted_answer = string.Empty;
								break;
							}
							else
							{
								// With three or more lines, the lines are sorted with the default
								// string comparer and the last one is moved to the front:
								// "b","c","a" becomes a,b,c and then c,a,b. One or two lines keep
								// their stored order.
								if (userAnswerLinesArray.Count > 2)
								{
									userAnswerLinesArray = userAnswerLinesArray.OrderBy(s => s).ToList();
									var lastLine = userAnswerLinesArray.Last();
									userAnswerLinesArray.RemoveAt(userAnswerLinesArray.Count-1);
									userAnswerLinesArray.Insert(0, lastLine);
								}

								// Each line must contain the data placeholder, because
								// lineValues[1] is read without a length check. The values "true"
								// and "false" become a checked or an unchecked icon beside the
								// HTML-encoded label, and any other value yields an error item.
								userAnswerLinesArray.ForEach(l =>
								{
									lineValues = Regex.Split(l, dataDelimiterRegex);

									if (question_type == (int)QuestionType.MultipleMatrix)
									{
										linesHtml.Add(String.Format("<li style='padding: 4px;'>{0}	:	{1}</li>",
										WebUtility.HtmlEncode(lineValues[0]),
										WebUtility.HtmlEncode(lineValues[1])));
									}
									else if (lineValues[1] == "true")
									{
										linesHtml.Add(String.Format("<li style='display:inline;padding: 4px;'><i class='material-icons'>check_circle</i> {0}</li>",
										WebUtility.HtmlEncode(lineValues[0])));
									}
									else if (lineValues[1] == "false")
									{
										linesHtml.Add(String.Format("<li style='display:inline;padding: 4px;'><i class='material-icons'>radio_button_unchecked</i> {0}</li>",
										WebUtility.HtmlEncode(lineValues[0])));
									}
									else
									{
										linesHtml.Add(string.Format("<li style='display:inline;padding: 4px;'>!Presentation Error! Please contact an administrator</li>"));
									}
								});
							}

							// The items are joined with no separator inside one unordered list
							// element.
							_formatted_answer = string.Format("<ul>{0}</ul>", string.Join(string.Empty, linesHtml));

							break;
						case QuestionType.Date:
							DateTime formattedDate;
							// Accepts only yyyy-MM-dd and shows it as dd/MM/yyyy with the current
							// culture's separator; anything else, null included, gives an empty
							// string.
							if (DateTime.TryParseExact(user_answer, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out formattedDate))
								_formatted_answer = formattedDate.ToString("dd/MM/yyyy");
							else
								_formatted_answer = string.Empty;
							break;
						case QuestionType.Boolean:
							bool answerBool;
							// bool.TryParse accepts "true" or "false" in any case and with
							// surrounding whitespace; the result is shown as "True" or "False".
							if (bool.TryParse(user_answer, out answerBool))
								_formatted_answer = answerBool.ToString();
							else
								_formatted_answer = string.Empty;
							break;
						case QuestionType.Slider:
							// Null or empty gives an empty string; any other value is HTML-encoded
							// as it stands.
							if (string.IsNullOrEmpty(user_answer))
							{
								_formatted_answer = String.Empty;
								break;
							}

							_formatted_answer = WebUtility.HtmlEncode(user_answer);
							break;
						case QuestionType.DateRange:
							// Null is treated as empty. Each comma-separated part is parsed as
							// yyyy-MM-dd with InstalledUICulture, parts that fail are dropped, and
							// the rest are sorted ascending.
							var datesStr = new List<string>((user_answer ?? string.Empty).Split(','));
							if (datesStr.Count == 0)
							{
								_formatted_answer = string.Empty;
							}

							var dates = new List<DateTime>();
							datesStr.ForEach(d =>
							{
								DateTime dt;
								if (DateTime.TryParseExact(d, "yyyy-MM-dd", CultureInfo.InstalledUICulture, DateTimeStyles.None, out dt))
									dates.Add(dt);
							});
							dates.Sort((a, b) => a.CompareTo(b));

							// Each date is appended after " - ", and Remove(0, 2) then drops the
							// first space and dash. For two dates A and B the result is " A - B",
							// keeping one leading space. If no part parsed, the value stays null
							// and becomes an empty string.
							dates.ForEach(d =>
							{
								_formatted_answer = string.Format("{0} - {1}", _formatted_answer, d.ToString("dd/MM/yyyy"));
							});
							_formatted_answer = _formatted_answer == null ? string.Empty : _formatted_answer.Remove(0, 2);

							break;
						case QuestionType.RangeSlider:
							// Each comma-separated value, empty ones included, is HTML-encoded and
							// appended after " - ". "10,40" builds " - 10 - 40", which Remove(0,
							// 2) turns into " 10 - 40"; a null answer ends as a single space.
							var valuesStr = new List<string>((user_answer ?? string.Empty).Split(','));
							if (valuesStr.Count == 0)
							{
								_formatted_answer = string.Empty;
							}
							else
							{
								valuesStr.ForEach(v =>
								{
									_formatted_answer = string.Format("{0} - {1}", _formatted_answer, WebUtility.HtmlEncode(v));
								});
							}

							_formatted_answer = _formatted_answer.Remove(0, 2);

							break;
						default:
							break;
					}
				}

				return _formatted_answer;
			}
		}
	}
	#endregion Body

	#region Helpers
	/// <summary>
	/// Carries the language, page code, page id, window id and translator as one object.
	/// </summary>
	public class QuestionnaireAnswerReportPartialHelper
	{
		public string language { get; set; }
		public string pagecode { get; set; }
		public string pageid { get; set; }
		public string winid { get; set; }
		public ITranslator Translator { get; set; }

		public QuestionnaireAnswerReportPartialHelper(string lang, string pageCode, string pageID, string winID, ITranslator translator)
		{
			language = lang;
			pagecode = pageCode;
			pageid = pageID;
			winid = winID;
			Translator = translator;
		}
	}
	#endregion Helpers
}
