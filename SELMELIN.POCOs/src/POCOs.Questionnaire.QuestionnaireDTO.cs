/*
 * Declares QuestionnaireDTO, an empty class with no properties or methods, so its instances carry
 * no data at all.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

using Binarytree.Data;
using System.ComponentModel.DataAnnotations;
using SELMELIN.Utilities.Reporting;
using Binarytree.Data.Enums;
using AutoMapper;

namespace SELMELIN.POCOs
{ 
	public class QuestionnaireDTO
	{
  	
    
    }
}
