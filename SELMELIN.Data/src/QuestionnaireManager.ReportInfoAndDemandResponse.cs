/*
 * Holds plain data carriers: score tallies per answer group and per question, each pairing earned
 * points with a maximum, and a result pairing a success flag with a message. The types hold no
 * logic; callers fill them through constructors and read or change them through public properties.
 */
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Security;
using Binarytree.Data;
using BTInfra.Data;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using Excel = C1.C1Excel;

using Npgsql;
using Newtonsoft.Json;
using System.Data.Common;
using SELMELIN.POCOs.Campaign;

namespace SELMELIN.Data
{
	public partial class QuestionnaireManager
	{
	}

	internal class ReportAnswerGroupInfo
	{
		public int group_id { get; set; }
		public int points { get; set; }
		public int max { get; set; }

		public ReportAnswerGroupInfo(int group_id, int points, int max)
		{
			this.group_id = group_id;
			this.points = points;
			this.max = max;
		}
	}

	internal class ReportAnswerQuestionInfo
	{
		public int questionId { get; set; }
		public int points { get; set; }
		public int max { get; set; }
		public string representation { get; set; }
		public bool critical { get; set; }

		/// <summary>
		/// Only questionId is required; omitted arguments give zero points, zero maximum, an empty
		/// representation and a non-critical question.
		/// </summary>
		public ReportAnswerQuestionInfo(int questionId, int points = 0, int max = 0, string representation = "", bool critical = false)
		{
			this.questionId = questionId;
			this.points = points;
			this.max = max;
			this.representation = representation;
			this.critical = critical;
		}
	}

	public class DemandQuestionnaireResponse
	{
		public bool success { get; set; }
		public string message { get; set; }

		/// <summary>
		/// The message comes first and the success flag second, the reverse of the property order
		/// above.
		/// </summary>
		public DemandQuestionnaireResponse(string msg, bool succ)
		{
			success = succ;
			message = msg;
		}
	}
}
