/*
 * Defines the stored settings of a display widget and a detail shape with the same columns. The
 * settings cover colors, alignments, sizes, grid counts, a "more" box, buttons, an icon and a
 * position. The two copy constructors move every property except State in both directions, so a
 * round trip keeps all the stored values. A property added to one class must also be added to the
 * other and to both constructors, or it will be dropped silently on conversion. State is excluded
 * from AutoMapper through IgnoreMap.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
	/// <summary>
	/// Persisted widget configuration, scoped by company_id and tagged with page_code.
	/// </summary>
	public class WidgetSetting : IObjectWithState
	{
		[Key]
		public int id { get; set; }

		public string title { get; set; }

		public string code { get; set; }

		public string preview_image { get; set; }

		/// <summary>
		/// Colors are kept as plain strings; nothing in this class checks their format.
		/// </summary>
		public string widget_background_color { get; set; }

		public string widget_title_color { get; set; }

		public string widget_title_alignment { get; set; }

		/// <summary>
		/// Image height and width are plain ints with no range check, so zero or negative values
		/// pass through unchanged.
		/// </summary>
		public int image_height { get; set; }

		public int image_width { get; set; }

		public bool show_statistics { get; set; }

		public string statistics_background_color { get; set; }

		public string statistics_text_color { get; set; }

		public string content_title_color { get; set; }

		public string content_text_color { get; set; }

		public string content_text_alignment { get; set; }

		/// <summary>
		/// number_of_rows and number_of_column give the grid size; like the image size, they are
		/// not checked here.
		/// </summary>
		public int number_of_rows { get; set; }

		public int number_of_column { get; set; }

		public string more_text { get; set; }

		public string more_box_color { get; set; }

		public string more_box_background_color { get; set; }

		public string button_color { get; set; }

		public string button_text_color { get; set; }

		public string icon_background_color { get; set; }

		/// <summary>
		/// icon_radius is an int, unlike the string color settings around it.
		/// </summary>
		public int icon_radius { get; set; }

		public string icon_text_color { get; set; }

		/// <summary>
		/// Both positions are free-form strings, so any accepted values are decided by the code
		/// that reads them.
		/// </summary>
		public string vertical_position { get; set; }

		public string horizontal_position { get; set; }


		/// <summary>
		/// page_code is an int, unlike the string code above it.
		/// </summary>
		public int page_code { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		/// <summary>
		/// IgnoreMap keeps State out of AutoMapper mappings, and neither constructor copies it.
		/// </summary>
		[IgnoreMap]
		public State State { get; set; }

		public WidgetSetting()
		{
		}

		/// <summary>
		/// Copies every column of the detail in declaration order; data is dereferenced without a
		/// check, so null throws.
		/// </summary>
		public WidgetSetting(WidgetSettingDetail data)
		{
			this.id = data.id;
			this.title = data.title;
			this.code = data.code;
			this.preview_image = data.preview_image;
			this.widget_background_color = data.widget_background_color;
			this.widget_title_color = data.widget_title_color;
			this.widget_title_alignment = data.widget_title_alignment;
			this.image_height = data.image_height;
			this.image_width = data.image_width;
			this.show_statistics = data.show_statistics;
			this.statistics_background_color = data.statistics_background_color;
			this.statistics_text_color = data.statistics_text_color;
			this.content_title_color = data.content_title_color;
			this.content_text_color = data.content_text_color;
			this.content_text_alignment = data.content_text_alignment;
			this.number_of_rows = data.number_of_rows;
			this.number_of_column = data.number_of_column;
			this.more_text = data.more_text;
			this.more_box_color = data.more_box_color;
			this.more_box_background_color = data.more_box_background_color;
			this.button_color = data.button_color;
			this.button_text_color = data.button_text_color;
			this.icon_background_color = data.icon_background_color;
			this.icon_radius = data.icon_radius;
			this.icon_text_color = data.icon_text_color;
			this.vertical_position = data.vertical_position;
			this.horizontal_position = data.horizontal_position;
			this.page_code = data.page_code;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;


		}
	}

	/// <summary>
	/// Detail shape with the same columns as WidgetSetting but without State.
	/// </summary>
	public class WidgetSettingDetail
	{
		public int id { get; set; }

		public string title { get; set; }

		public string code { get; set; }

		public string preview_image { get; set; }

		public string widget_background_color { get; set; }

		public string widget_title_color { get; set; }

		public string widget_title_alignment { get; set; }

		public int image_height { get; set; }

		public int image_width { get; set; }

		public bool show_statistics { get; set; }

		public string statistics_background_color { get; set; }

		public string statistics_text_color { get; set; }

		public string content_title_color { get; set; }

		public string content_text_color { get; set; }

		public string content_text_alignment { get; set; }

		public int number_of_rows { get; set; }

		public int number_of_column { get; set; }

		public string more_text { get; set; }

		public string more_box_color { get; set; }

		public string more_box_background_color { get; set; }

		public string button_color { get; set; }

		public string button_text_color { get; set; }

		public string icon_background_color { get; set; }

		public int icon_radius { get; set; }

		public string icon_text_color { get; set; }

		public string vertical_position { get; set; }

		public string horizontal_position { get; set; }


		public int page_code { get; set; }

		public DateTime? create_date { get; set; }

		public int create_user { get; set; }

		public DateTime? last_update { get; set; }

		public int last_user { get; set; }

		public int company_id { get; set; }

		public bool is_deleted { get; set; }

		public WidgetSettingDetail()
		{
		}

		/// <summary>
		/// Mirror of the entity constructor; it must list the same columns to keep round trips
		/// complete.
		/// </summary>
		public WidgetSettingDetail(WidgetSetting data)
		{
			this.id = data.id;
			this.title = data.title;
			this.code = data.code;
			this.preview_image = data.preview_image;
			this.widget_background_color = data.widget_background_color;
			this.widget_title_color = data.widget_title_color;
			this.widget_title_alignment = data.widget_title_alignment;
			this.image_height = data.image_height;
			this.image_width = data.image_width;
			this.show_statistics = data.show_statistics;
			this.statistics_background_color = data.statistics_background_color;
			this.statistics_text_color = data.statistics_text_color;
			this.content_title_color = data.content_title_color;
			this.content_text_color = data.content_text_color;
			this.content_text_alignment = data.content_text_alignment;
			this.number_of_rows = data.number_of_rows;
			this.number_of_column = data.number_of_column;
			this.more_text = data.more_text;
			this.more_box_color = data.more_box_color;
			this.more_box_background_color = data.more_box_background_color;
			this.button_color = data.button_color;
			this.button_text_color = data.button_text_color;
			this.icon_background_color = data.icon_background_color;
			this.icon_radius = data.icon_radius;
			this.icon_text_color = data.icon_text_color;
			this.vertical_position = data.vertical_position;
			this.horizontal_position = data.horizontal_position;
			this.page_code = data.page_code;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;
		}
	}
}
