/*
 * Wraps a list of ProductCategoryNodeDTO items as one category payload.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine.Products
{
	public class ProductCategoryDTO
	{
		public List<ProductCategoryNodeDTO> categories { get; set; }
		
		public ProductCategoryDTO()
		{
		}
	}
}
