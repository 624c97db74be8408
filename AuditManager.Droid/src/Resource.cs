#pragma warning disable 1591

namespace AuditManager.Droid {
	public partial class Resource {
		public class Layout {
			// aapt resource value: 0x7f030000
			public const int abc_action_bar_title_item = 2130903040;

			// aapt resource value: 0x7f030001
			public const int abc_action_bar_up_container = 2130903041;

			// aapt resource value: 0x7f030002
			public const int abc_action_menu_item_layout = 2130903042;

			// aapt resource value: 0x7f030003
			public const int abc_action_menu_layout = 2130903043;

			// aapt resource value: 0x7f030004
			public const int abc_action_mode_bar = 2130903044;

			// aapt resource value: 0x7f030005
			public const int abc_action_mode_close_item_material = 2130903045;

			// aapt resource value: 0x7f030006
			public const int abc_activity_chooser_view = 2130903046;

			// aapt resource value: 0x7f030007
			public const int abc_activity_chooser_view_list_item = 2130903047;

			// aapt resource value: 0x7f030008
			public const int abc_alert_dialog_button_bar_material = 2130903048;

			// aapt resource value: 0x7f030009
			public const int abc_alert_dialog_material = 2130903049;

			// aapt resource value: 0x7f03000a
			public const int abc_alert_dialog_title_material = 2130903050;

			// aapt resource value: 0x7f03000b
			public const int abc_cascading_menu_item_layout = 2130903051;

			// aapt resource value: 0x7f03000c
			public const int abc_dialog_title_material = 2130903052;

			// aapt resource value: 0x7f03000d
			public const int abc_expanded_menu_layout = 2130903053;

			// aapt resource value: 0x7f03000e
			public const int abc_list_menu_item_checkbox = 2130903054;

			// aapt resource value: 0x7f03000f
			public const int abc_list_menu_item_icon = 2130903055;

			// aapt resource value: 0x7f030010
			public const int abc_list_menu_item_layout = 2130903056;

			// aapt resource value: 0x7f030011
			public const int abc_list_menu_item_radio = 2130903057;

			// aapt resource value: 0x7f030012
			public const int abc_popup_menu_header_item_layout = 2130903058;

			// aapt resource value: 0x7f030013
			public const int abc_popup_menu_item_layout = 2130903059;

			// aapt resource value: 0x7f030014
			public const int abc_screen_content_include = 2130903060;

			// aapt resource value: 0x7f030015
			public const int abc_screen_simple = 2130903061;

			// aapt resource value: 0x7f030016
			public const int abc_screen_simple_overlay_action_mode = 2130903062;

			// aapt resource value: 0x7f030017
			public const int abc_screen_toolbar = 2130903063;

			// aapt resource value: 0x7f030018
			public const int abc_search_dropdown_item_icons_2line = 2130903064;

			// aapt resource value: 0x7f030019
			public const int abc_search_view = 2130903065;

			// aapt resource value: 0x7f03001a
			public const int abc_select_dialog_material = 2130903066;

			// aapt resource value: 0x7f03001b
			public const int abc_tooltip = 2130903067;

			// aapt resource value: 0x7f03001c
			public const int arrow_layout = 2130903068;

			// aapt resource value: 0x7f03001d
			public const int BottomTabLayout = 2130903069;

			// aapt resource value: 0x7f03001e
			public const int browser_actions_context_menu_page = 2130903070;

			// aapt resource value: 0x7f03001f
			public const int browser_actions_context_menu_row = 2130903071;

			// aapt resource value: 0x7f030020
			public const int chart_layout = 2130903072;

			// aapt resource value: 0x7f030021
			public const int chart_legend = 2130903073;

			// aapt resource value: 0x7f030022
			public const int chart_legend_item = 2130903074;

			// aapt resource value: 0x7f030023
			public const int colors_layout = 2130903075;

			// aapt resource value: 0x7f030024
			public const int CustomizedImageView = 2130903076;

			// aapt resource value: 0x7f030025
			public const int CustomizedView = 2130903077;

			// aapt resource value: 0x7f030026
			public const int CustomizedView1 = 2130903078;

			// aapt resource value: 0x7f030027
			public const int design_bottom_navigation_item = 2130903079;

			// aapt resource value: 0x7f030028
			public const int design_bottom_sheet_dialog = 2130903080;

			// aapt resource value: 0x7f030029
			public const int design_layout_snackbar = 2130903081;

			// aapt resource value: 0x7f03002a
			public const int design_layout_snackbar_include = 2130903082;

			// aapt resource value: 0x7f03002b
			public const int design_layout_tab_icon = 2130903083;

			// aapt resource value: 0x7f03002c
			public const int design_layout_tab_text = 2130903084;

			// aapt resource value: 0x7f03002d
			public const int design_menu_item_action_area = 2130903085;

			// aapt resource value: 0x7f03002e
			public const int design_navigation_item = 2130903086;

			// aapt resource value: 0x7f03002f
			public const int design_navigation_item_header = 2130903087;

			// aapt resource value: 0x7f030030
			public const int design_navigation_item_separator = 2130903088;

			// aapt resource value: 0x7f030031
			public const int design_navigation_item_subheader = 2130903089;

			// aapt resource value: 0x7f030032
			public const int design_navigation_menu = 2130903090;

			// aapt resource value: 0x7f030033
			public const int design_navigation_menu_item = 2130903091;

			// aapt resource value: 0x7f030034
			public const int design_text_input_password_icon = 2130903092;

			// aapt resource value: 0x7f030035
			public const int exo_list_divider = 2130903093;

			// aapt resource value: 0x7f030036
			public const int exo_playback_control_view = 2130903094;

			// aapt resource value: 0x7f030037
			public const int exo_player_control_view = 2130903095;

			// aapt resource value: 0x7f030038
			public const int exo_player_view = 2130903096;

			// aapt resource value: 0x7f030039
			public const int exo_simple_player_view = 2130903097;

			// aapt resource value: 0x7f03003a
			public const int exo_track_selection_dialog = 2130903098;

			// aapt resource value: 0x7f03003b
			public const int fill_stroke_layout = 2130903099;

			// aapt resource value: 0x7f03003c
			public const int FlyoutContent = 2130903100;

			// aapt resource value: 0x7f03003d
			public const int headertoolbar_layout = 2130903101;

			// aapt resource value: 0x7f03003e
			public const int imageeditor_layout = 2130903102;

			// aapt resource value: 0x7f03003f
			public const int lb_action_1_line = 2130903103;

			// aapt resource value: 0x7f030040
			public const int lb_action_2_lines = 2130903104;

			// aapt resource value: 0x7f030041
			public const int lb_background_window = 2130903105;

			// aapt resource value: 0x7f030042
			public const int lb_browse_fragment = 2130903106;

			// aapt resource value: 0x7f030043
			public const int lb_browse_title = 2130903107;

			// aapt resource value: 0x7f030044
			public const int lb_control_bar = 2130903108;

			// aapt resource value: 0x7f030045
			public const int lb_control_button_primary = 2130903109;

			// aapt resource value: 0x7f030046
			public const int lb_control_button_secondary = 2130903110;

			// aapt resource value: 0x7f030047
			public const int lb_details_description = 2130903111;

			// aapt resource value: 0x7f030048
			public const int lb_details_fragment = 2130903112;

			// aapt resource value: 0x7f030049
			public const int lb_details_overview = 2130903113;

			// aapt resource value: 0x7f03004a
			public const int lb_divider = 2130903114;

			// aapt resource value: 0x7f03004b
			public const int lb_error_fragment = 2130903115;

			// aapt resource value: 0x7f03004c
			public const int lb_fullwidth_details_overview = 2130903116;

			// aapt resource value: 0x7f03004d
			public const int lb_fullwidth_details_overview_logo = 2130903117;

			// aapt resource value: 0x7f03004e
			public const int lb_guidance = 2130903118;

			// aapt resource value: 0x7f03004f
			public const int lb_guidedactions = 2130903119;

			// aapt resource value: 0x7f030050
			public const int lb_guidedactions_datepicker_item = 2130903120;

			// aapt resource value: 0x7f030051
			public const int lb_guidedactions_item = 2130903121;

			// aapt resource value: 0x7f030052
			public const int lb_guidedbuttonactions = 2130903122;

			// aapt resource value: 0x7f030053
			public const int lb_guidedstep_background = 2130903123;

			// aapt resource value: 0x7f030054
			public const int lb_guidedstep_fragment = 2130903124;

			// aapt resource value: 0x7f030055
			public const int lb_header = 2130903125;

			// aapt resource value: 0x7f030056
			public const int lb_headers_fragment = 2130903126;

			// aapt resource value: 0x7f030057
			public const int lb_image_card_view = 2130903127;

			// aapt resource value: 0x7f030058
			public const int lb_image_card_view_themed_badge_left = 2130903128;

			// aapt resource value: 0x7f030059
			public const int lb_image_card_view_themed_badge_right = 2130903129;

			// aapt resource value: 0x7f03005a
			public const int lb_image_card_view_themed_content = 2130903130;

			// aapt resource value: 0x7f03005b
			public const int lb_image_card_view_themed_title = 2130903131;

			// aapt resource value: 0x7f03005c
			public const int lb_list_row = 2130903132;

			// aapt resource value: 0x7f03005d
			public const int lb_list_row_hovercard = 2130903133;

			// aapt resource value: 0x7f03005e
			public const int lb_media_item_number_view_flipper = 2130903134;

			// aapt resource value: 0x7f03005f
			public const int lb_media_list_header = 2130903135;

			// aapt resource value: 0x7f030060
			public const int lb_onboarding_fragment = 2130903136;

			// aapt resource value: 0x7f030061
			public const int lb_picker = 2130903137;

			// aapt resource value: 0x7f030062
			public const int lb_picker_column = 2130903138;

			// aapt resource value: 0x7f030063
			public const int lb_picker_item = 2130903139;

			// aapt resource value: 0x7f030064
			public const int lb_picker_separator = 2130903140;

			// aapt resource value: 0x7f030065
			public const int lb_playback_controls = 2130903141;

			// aapt resource value: 0x7f030066
			public const int lb_playback_controls_row = 2130903142;

			// aapt resource value: 0x7f030067
			public const int lb_playback_fragment = 2130903143;

			// aapt resource value: 0x7f030068
			public const int lb_playback_now_playing_bars = 2130903144;

			// aapt resource value: 0x7f030069
			public const int lb_playback_transport_controls = 2130903145;

			// aapt resource value: 0x7f03006a
			public const int lb_playback_transport_controls_row = 2130903146;

			// aapt resource value: 0x7f03006b
			public const int lb_row_container = 2130903147;

			// aapt resource value: 0x7f03006c
			public const int lb_row_header = 2130903148;

			// aapt resource value: 0x7f03006d
			public const int lb_row_media_item = 2130903149;

			// aapt resource value: 0x7f03006e
			public const int lb_row_media_item_action = 2130903150;

			// aapt resource value: 0x7f03006f
			public const int lb_rows_fragment = 2130903151;

			// aapt resource value: 0x7f030070
			public const int lb_search_bar = 2130903152;

			// aapt resource value: 0x7f030071
			public const int lb_search_fragment = 2130903153;

			// aapt resource value: 0x7f030072
			public const int lb_search_orb = 2130903154;

			// aapt resource value: 0x7f030073
			public const int lb_section_header = 2130903155;

			// aapt resource value: 0x7f030074
			public const int lb_shadow = 2130903156;

			// aapt resource value: 0x7f030075
			public const int lb_speech_orb = 2130903157;

			// aapt resource value: 0x7f030076
			public const int lb_title_view = 2130903158;

			// aapt resource value: 0x7f030077
			public const int lb_vertical_grid = 2130903159;

			// aapt resource value: 0x7f030078
			public const int lb_vertical_grid_fragment = 2130903160;

			// aapt resource value: 0x7f030079
			public const int lb_video_surface = 2130903161;

			// aapt resource value: 0x7f03007a
			public const int loading = 2130903162;

			// aapt resource value: 0x7f03007b
			public const int loadingimage = 2130903163;

			// aapt resource value: 0x7f03007c
			public const int loadingprogress = 2130903164;

			// aapt resource value: 0x7f03007d
			public const int mr_cast_dialog = 2130903165;

			// aapt resource value: 0x7f03007e
			public const int mr_cast_group_item = 2130903166;

			// aapt resource value: 0x7f03007f
			public const int mr_cast_group_volume_item = 2130903167;

			// aapt resource value: 0x7f030080
			public const int mr_cast_media_metadata = 2130903168;

			// aapt resource value: 0x7f030081
			public const int mr_cast_route_item = 2130903169;

			// aapt resource value: 0x7f030082
			public const int mr_chooser_dialog = 2130903170;

			// aapt resource value: 0x7f030083
			public const int mr_chooser_list_item = 2130903171;

			// aapt resource value: 0x7f030084
			public const int mr_controller_material_dialog_b = 2130903172;

			// aapt resource value: 0x7f030085
			public const int mr_controller_volume_item = 2130903173;

			// aapt resource value: 0x7f030086
			public const int mr_dialog_header_item = 2130903174;

			// aapt resource value: 0x7f030087
			public const int mr_picker_dialog = 2130903175;

			// aapt resource value: 0x7f030088
			public const int mr_picker_route_item = 2130903176;

			// aapt resource value: 0x7f030089
			public const int mr_playback_control = 2130903177;

			// aapt resource value: 0x7f03008a
			public const int mr_volume_control = 2130903178;

			// aapt resource value: 0x7f03008b
			public const int mtrl_layout_snackbar = 2130903179;

			// aapt resource value: 0x7f03008c
			public const int mtrl_layout_snackbar_include = 2130903180;

			// aapt resource value: 0x7f03008d
			public const int notification_action = 2130903181;

			// aapt resource value: 0x7f03008e
			public const int notification_action_tombstone = 2130903182;

			// aapt resource value: 0x7f03008f
			public const int notification_media_action = 2130903183;

			// aapt resource value: 0x7f030090
			public const int notification_media_cancel_action = 2130903184;

			// aapt resource value: 0x7f030091
			public const int notification_template_big_media = 2130903185;

			// aapt resource value: 0x7f030092
			public const int notification_template_big_media_custom = 2130903186;

			// aapt resource value: 0x7f030093
			public const int notification_template_big_media_narrow = 2130903187;

			// aapt resource value: 0x7f030094
			public const int notification_template_big_media_narrow_custom = 2130903188;

			// aapt resource value: 0x7f030095
			public const int notification_template_custom_big = 2130903189;

			// aapt resource value: 0x7f030096
			public const int notification_template_icon_group = 2130903190;

			// aapt resource value: 0x7f030097
			public const int notification_template_lines_media = 2130903191;

			// aapt resource value: 0x7f030098
			public const int notification_template_media = 2130903192;

			// aapt resource value: 0x7f030099
			public const int notification_template_media_custom = 2130903193;

			// aapt resource value: 0x7f03009a
			public const int notification_template_part_chronometer = 2130903194;

			// aapt resource value: 0x7f03009b
			public const int notification_template_part_time = 2130903195;

			// aapt resource value: 0x7f03009c
			public const int opacityslider = 2130903196;

			// aapt resource value: 0x7f03009d
			public const int path_layout = 2130903197;

			// aapt resource value: 0x7f03009e
			public const int range_navigator_layout = 2130903198;

			// aapt resource value: 0x7f03009f
			public const int RootLayout = 2130903199;

			// aapt resource value: 0x7f0300a0
			public const int select_dialog_item_material = 2130903200;

			// aapt resource value: 0x7f0300a1
			public const int select_dialog_multichoice_material = 2130903201;

			// aapt resource value: 0x7f0300a2
			public const int select_dialog_singlechoice_material = 2130903202;

			// aapt resource value: 0x7f0300a3
			public const int sfautocomplete_layout = 2130903203;

			// aapt resource value: 0x7f0300a4
			public const int sfcomboBox_layout = 2130903204;

			// aapt resource value: 0x7f0300a5
			public const int shape_colors_layout = 2130903205;

			// aapt resource value: 0x7f0300a6
			public const int shapes_layout = 2130903206;

			// aapt resource value: 0x7f0300a7
			public const int ShellContent = 2130903207;

			// aapt resource value: 0x7f0300a8
			public const int slider = 2130903208;

			// aapt resource value: 0x7f0300a9
			public const int Spinner_item = 2130903209;

			// aapt resource value: 0x7f0300aa
			public const int stroke_fill_layout = 2130903210;

			// aapt resource value: 0x7f0300ab
			public const int support_simple_spinner_dropdown_item = 2130903211;

			// aapt resource value: 0x7f0300ac
			public const int Tabbar = 2130903212;

			// aapt resource value: 0x7f0300ad
			public const int text_layout = 2130903213;

			// aapt resource value: 0x7f0300ae
			public const int thickness_layout = 2130903214;

			// aapt resource value: 0x7f0300af
			public const int Toolbar = 2130903215;

			// aapt resource value: 0x7f0300b0
			public const int toolbar_layout = 2130903216;

			// aapt resource value: 0x7f0300b1
			public const int transforms_layout = 2130903217;

			// aapt resource value: 0x7f0300b2
			public const int video_surface_fragment = 2130903218;

			// aapt resource value: 0x7f0300b3
			public const int zxingscanneractivitylayout = 2130903219;

			// aapt resource value: 0x7f0300b4
			public const int zxingscannerfragmentlayout = 2130903220;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout() {
			}
		}

		public class Raw {
			// aapt resource value: 0x7f090000
			public const int lb_voice_failure = 2131296256;

			// aapt resource value: 0x7f090001
			public const int lb_voice_no_input = 2131296257;

			// aapt resource value: 0x7f090002
			public const int lb_voice_open = 2131296258;

			// aapt resource value: 0x7f090003
			public const int lb_voice_success = 2131296259;
			
			static Raw() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Raw() {
			}
		}

		public class String {
			// aapt resource value: 0x7f0a00bf
			public const int AppDisplayName = 2131361983;

			// aapt resource value: 0x7f0a007d
			public const int ApplicationName = 2131361917;

			// aapt resource value: 0x7f0a0088
			public const int Crop = 2131361928;

			// aapt resource value: 0x7f0a008d
			public const int EnterText = 2131361933;

			// aapt resource value: 0x7f0a007c
			public const int Hello = 2131361916;

			// aapt resource value: 0x7f0a007e
			public const int Load_More = 2131361918;

			// aapt resource value: 0x7f0a0019
			public const int abc_action_bar_home_description = 2131361817;

			// aapt resource value: 0x7f0a001a
			public const int abc_action_bar_up_description = 2131361818;

			// aapt resource value: 0x7f0a001b
			public const int abc_action_menu_overflow_description = 2131361819;

			// aapt resource value: 0x7f0a001c
			public const int abc_action_mode_done = 2131361820;

			// aapt resource value: 0x7f0a001d
			public const int abc_activity_chooser_view_see_all = 2131361821;

			// aapt resource value: 0x7f0a001e
			public const int abc_activitychooserview_choose_application = 2131361822;

			// aapt resource value: 0x7f0a001f
			public const int abc_capital_off = 2131361823;

			// aapt resource value: 0x7f0a0020
			public const int abc_capital_on = 2131361824;

			// aapt resource value: 0x7f0a0035
			public const int abc_font_family_body_1_material = 2131361845;

			// aapt resource value: 0x7f0a0036
			public const int abc_font_family_body_2_material = 2131361846;

			// aapt resource value: 0x7f0a0037
			public const int abc_font_family_button_material = 2131361847;

			// aapt resource value: 0x7f0a0038
			public const int abc_font_family_caption_material = 2131361848;

			// aapt resource value: 0x7f0a0039
			public const int abc_font_family_display_1_material = 2131361849;

			// aapt resource value: 0x7f0a003a
			public const int abc_font_family_display_2_material = 2131361850;

			// aapt resource value: 0x7f0a003b
			public const int abc_font_family_display_3_material = 2131361851;

			// aapt resource value: 0x7f0a003c
			public const int abc_font_family_display_4_material = 2131361852;

			// aapt resource value: 0x7f0a003d
			public const int abc_font_family_headline_material = 2131361853;

			// aapt resource value: 0x7f0a003e
			public const int abc_font_family_menu_material = 2131361854;

			// aapt resource value: 0x7f0a003f
			public const int abc_font_family_subhead_material = 2131361855;

			// aapt resource value: 0x7f0a0040
			public const int abc_font_family_title_material = 2131361856;

			// aapt resource value: 0x7f0a0021
			public const int abc_menu_alt_shortcut_label = 2131361825;

			// aapt resource value: 0x7f0a0022
			public const int abc_menu_ctrl_shortcut_label = 2131361826;

			// aapt resource value: 0x7f0a0023
			public const int abc_menu_delete_shortcut_label = 2131361827;

			// aapt resource value: 0x7f0a0024
			public const int abc_menu_enter_shortcut_label = 2131361828;

			// aapt resource value: 0x7f0a0025
			public const int abc_menu_function_shortcut_label = 2131361829;

			// aapt resource value: 0x7f0a0026
			public const int abc_menu_meta_shortcut_label = 2131361830;

			// aapt resource value: 0x7f0a0027
			public const int abc_menu_shift_shortcut_label = 2131361831;

			// aapt resource value: 0x7f0a0028
			public const int abc_menu_space_shortcut_label = 2131361832;

			// aapt resource value: 0x7f0a0029
			public const int abc_menu_sym_shortcut_label = 2131361833;

			// aapt resource value: 0x7f0a002a
			public const int abc_prepend_shortcut_label = 2131361834;

			// aapt resource value: 0x7f0a002b
			public const int abc_search_hint = 2131361835;

			// aapt resource value: 0x7f0a002c
			public const int abc_searchview_description_clear = 2131361836;

			// aapt resource value: 0x7f0a002d
			public const int abc_searchview_description_query = 2131361837;

			// aapt resource value: 0x7f0a002e
			public const int abc_searchview_description_search = 2131361838;

			// aapt resource value: 0x7f0a002f
			public const int abc_searchview_description_submit = 2131361839;

			// aapt resource value: 0x7f0a0030
			public const int abc_searchview_description_voice = 2131361840;

			// aapt resource value: 0x7f0a0031
			public const int abc_shareactionprovider_share_with = 2131361841;

			// aapt resource value: 0x7f0a0032
			public const int abc_shareactionprovider_share_with_application = 2131361842;

			// aapt resource value: 0x7f0a0033
			public const int abc_toolbar_collapse_description = 2131361843;

			// aapt resource value: 0x7f0a0078
			public const int accept = 2131361912;

			// aapt resource value: 0x7f0a008c
			public const int addText = 2131361932;

			// aapt resource value: 0x7f0a0068
			public const int appbar_scrolling_view_behavior = 2131361896;

			// aapt resource value: 0x7f0a0069
			public const int bottom_sheet_behavior = 2131361897;

			// aapt resource value: 0x7f0a0082
			public const int cancel = 2131361922;

			// aapt resource value: 0x7f0a006a
			public const int character_counter_content_description = 2131361898;

			// aapt resource value: 0x7f0a006b
			public const int character_counter_pattern = 2131361899;

			// aapt resource value: 0x7f0a0079
			public const int decline = 2131361913;

			// aapt resource value: 0x7f0a0085
			public const int done = 2131361925;

			// aapt resource value: 0x7f0a0086
			public const int editText = 2131361926;

			// aapt resource value: 0x7f0a009c
			public const int exo_controls_fastforward_description = 2131361948;

			// aapt resource value: 0x7f0a009d
			public const int exo_controls_fullscreen_description = 2131361949;

			// aapt resource value: 0x7f0a009e
			public const int exo_controls_next_description = 2131361950;

			// aapt resource value: 0x7f0a009f
			public const int exo_controls_pause_description = 2131361951;

			// aapt resource value: 0x7f0a00a0
			public const int exo_controls_play_description = 2131361952;

			// aapt resource value: 0x7f0a00a1
			public const int exo_controls_previous_description = 2131361953;

			// aapt resource value: 0x7f0a00a2
			public const int exo_controls_repeat_all_description = 2131361954;

			// aapt resource value: 0x7f0a00a3
			public const int exo_controls_repeat_off_description = 2131361955;

			// aapt resource value: 0x7f0a00a4
			public const int exo_controls_repeat_one_description = 2131361956;

			// aapt resource value: 0x7f0a00a5
			public const int exo_controls_rewind_description = 2131361957;

			// aapt resource value: 0x7f0a00a6
			public const int exo_controls_shuffle_description = 2131361958;

			// aapt resource value: 0x7f0a00a7
			public const int exo_controls_stop_description = 2131361959;

			// aapt resource value: 0x7f0a00a8
			public const int exo_download_completed = 2131361960;

			// aapt resource value: 0x7f0a00a9
			public const int exo_download_description = 2131361961;

			// aapt resource value: 0x7f0a00aa
			public const int exo_download_downloading = 2131361962;

			// aapt resource value: 0x7f0a00ab
			public const int exo_download_failed = 2131361963;

			// aapt resource value: 0x7f0a00ac
			public const int exo_download_notification_channel_name = 2131361964;

			// aapt resource value: 0x7f0a00ad
			public const int exo_download_removing = 2131361965;

			// aapt resource value: 0x7f0a00ae
			public const int exo_item_list = 2131361966;

			// aapt resource value: 0x7f0a00bc
			public const int exo_media_action_repeat_all_description = 2131361980;

			// aapt resource value: 0x7f0a00bd
			public const int exo_media_action_repeat_off_description = 2131361981;

			// aapt resource value: 0x7f0a00be
			public const int exo_media_action_repeat_one_description = 2131361982;

			// aapt resource value: 0x7f0a00af
			public const int exo_track_bitrate = 2131361967;

			// aapt resource value: 0x7f0a00b0
			public const int exo_track_mono = 2131361968;

			// aapt resource value: 0x7f0a00b1
			public const int exo_track_resolution = 2131361969;

			// aapt resource value: 0x7f0a00b2
			public const int exo_track_selection_auto = 2131361970;

			// aapt resource value: 0x7f0a00b3
			public const int exo_track_selection_none = 2131361971;

			// aapt resource value: 0x7f0a00b4
			public const int exo_track_selection_title_audio = 2131361972;

			// aapt resource value: 0x7f0a00b5
			public const int exo_track_selection_title_text = 2131361973;

			// aapt resource value: 0x7f0a00b6
			public const int exo_track_selection_title_video = 2131361974;

			// aapt resource value: 0x7f0a00b7
			public const int exo_track_stereo = 2131361975;

			// aapt resource value: 0x7f0a00b8
			public const int exo_track_surround = 2131361976;

			// aapt resource value: 0x7f0a00b9
			public const int exo_track_surround_5_point_1 = 2131361977;

			// aapt resource value: 0x7f0a00ba
			public const int exo_track_surround_7_point_1 = 2131361978;

			// aapt resource value: 0x7f0a00bb
			public const int exo_track_unknown = 2131361979;

			// aapt resource value: 0x7f0a006c
			public const int fab_transformation_scrim_behavior = 2131361900;

			// aapt resource value: 0x7f0a006d
			public const int fab_transformation_sheet_behavior = 2131361901;

			// aapt resource value: 0x7f0a0087
			public const int fill = 2131361927;

			// aapt resource value: 0x7f0a0089
			public const int free = 2131361929;

			// aapt resource value: 0x7f0a006e
			public const int hide_bottom_view_on_scroll_behavior = 2131361902;

			// aapt resource value: 0x7f0a0041
			public const int lb_control_display_fast_forward_multiplier = 2131361857;

			// aapt resource value: 0x7f0a0042
			public const int lb_control_display_rewind_multiplier = 2131361858;

			// aapt resource value: 0x7f0a0043
			public const int lb_guidedaction_continue_title = 2131361859;

			// aapt resource value: 0x7f0a0044
			public const int lb_guidedaction_finish_title = 2131361860;

			// aapt resource value: 0x7f0a0045
			public const int lb_media_player_error = 2131361861;

			// aapt resource value: 0x7f0a0046
			public const int lb_navigation_menu_contentDescription = 2131361862;

			// aapt resource value: 0x7f0a0047
			public const int lb_onboarding_accessibility_next = 2131361863;

			// aapt resource value: 0x7f0a0048
			public const int lb_onboarding_get_started = 2131361864;

			// aapt resource value: 0x7f0a0049
			public const int lb_playback_controls_closed_captioning_disable = 2131361865;

			// aapt resource value: 0x7f0a004a
			public const int lb_playback_controls_closed_captioning_enable = 2131361866;

			// aapt resource value: 0x7f0a004b
			public const int lb_playback_controls_fast_forward = 2131361867;

			// aapt resource value: 0x7f0a004c
			public const int lb_playback_controls_fast_forward_multiplier = 2131361868;

			// aapt resource value: 0x7f0a004d
			public const int lb_playback_controls_hidden = 2131361869;

			// aapt resource value: 0x7f0a004e
			public const int lb_playback_controls_high_quality_disable = 2131361870;

			// aapt resource value: 0x7f0a004f
			public const int lb_playback_controls_high_quality_enable = 2131361871;

			// aapt resource value: 0x7f0a0050
			public const int lb_playback_controls_more_actions = 2131361872;

			// aapt resource value: 0x7f0a0051
			public const int lb_playback_controls_pause = 2131361873;

			// aapt resource value: 0x7f0a0052
			public const int lb_playback_controls_picture_in_picture = 2131361874;

			// aapt resource value: 0x7f0a0053
			public const int lb_playback_controls_play = 2131361875;

			// aapt resource value: 0x7f0a0054
			public const int lb_playback_controls_repeat_all = 2131361876;

			// aapt resource value: 0x7f0a0055
			public const int lb_playback_controls_repeat_none = 2131361877;

			// aapt resource value: 0x7f0a0056
			public const int lb_playback_controls_repeat_one = 2131361878;

			// aapt resource value: 0x7f0a0057
			public const int lb_playback_controls_rewind = 2131361879;

			// aapt resource value: 0x7f0a0058
			public const int lb_playback_controls_rewind_multiplier = 2131361880;

			// aapt resource value: 0x7f0a0059
			public const int lb_playback_controls_shown = 2131361881;

			// aapt resource value: 0x7f0a005a
			public const int lb_playback_controls_shuffle_disable = 2131361882;

			// aapt resource value: 0x7f0a005b
			public const int lb_playback_controls_shuffle_enable = 2131361883;

			// aapt resource value: 0x7f0a005c
			public const int lb_playback_controls_skip_next = 2131361884;

			// aapt resource value: 0x7f0a005d
			public const int lb_playback_controls_skip_previous = 2131361885;

			// aapt resource value: 0x7f0a005e
			public const int lb_playback_controls_thumb_down = 2131361886;

			// aapt resource value: 0x7f0a005f
			public const int lb_playback_controls_thumb_down_outline = 2131361887;

			// aapt resource value: 0x7f0a0060
			public const int lb_playback_controls_thumb_up = 2131361888;

			// aapt resource value: 0x7f0a0061
			public const int lb_playback_controls_thumb_up_outline = 2131361889;

			// aapt resource value: 0x7f0a0062
			public const int lb_playback_time_separator = 2131361890;

			// aapt resource value: 0x7f0a0063
			public const int lb_search_bar_hint = 2131361891;

			// aapt resource value: 0x7f0a0064
			public const int lb_search_bar_hint_speech = 2131361892;

			// aapt resource value: 0x7f0a0065
			public const int lb_search_bar_hint_with_title = 2131361893;

			// aapt resource value: 0x7f0a0066
			public const int lb_search_bar_hint_with_title_speech = 2131361894;

			// aapt resource value: 0x7f0a0000
			public const int library_name = 2131361792;

			// aapt resource value: 0x7f0a0001
			public const int mr_button_content_description = 2131361793;

			// aapt resource value: 0x7f0a0002
			public const int mr_cast_button_connected = 2131361794;

			// aapt resource value: 0x7f0a0003
			public const int mr_cast_button_connecting = 2131361795;

			// aapt resource value: 0x7f0a0004
			public const int mr_cast_button_disconnected = 2131361796;

			// aapt resource value: 0x7f0a0016
			public const int mr_cast_dialog_title_view_placeholder = 2131361814;

			// aapt resource value: 0x7f0a0005
			public const int mr_chooser_searching = 2131361797;

			// aapt resource value: 0x7f0a0006
			public const int mr_chooser_title = 2131361798;

			// aapt resource value: 0x7f0a0007
			public const int mr_controller_album_art = 2131361799;

			// aapt resource value: 0x7f0a0008
			public const int mr_controller_casting_screen = 2131361800;

			// aapt resource value: 0x7f0a0009
			public const int mr_controller_close_description = 2131361801;

			// aapt resource value: 0x7f0a000a
			public const int mr_controller_collapse_group = 2131361802;

			// aapt resource value: 0x7f0a000b
			public const int mr_controller_disconnect = 2131361803;

			// aapt resource value: 0x7f0a000c
			public const int mr_controller_expand_group = 2131361804;

			// aapt resource value: 0x7f0a000d
			public const int mr_controller_no_info_available = 2131361805;

			// aapt resource value: 0x7f0a000e
			public const int mr_controller_no_media_selected = 2131361806;

			// aapt resource value: 0x7f0a000f
			public const int mr_controller_pause = 2131361807;

			// aapt resource value: 0x7f0a0010
			public const int mr_controller_play = 2131361808;

			// aapt resource value: 0x7f0a0011
			public const int mr_controller_stop = 2131361809;

			// aapt resource value: 0x7f0a0012
			public const int mr_controller_stop_casting = 2131361810;

			// aapt resource value: 0x7f0a0013
			public const int mr_controller_volume_slider = 2131361811;

			// aapt resource value: 0x7f0a0017
			public const int mr_dialog_device_header = 2131361815;

			// aapt resource value: 0x7f0a0018
			public const int mr_dialog_route_header = 2131361816;

			// aapt resource value: 0x7f0a0014
			public const int mr_system_route_name = 2131361812;

			// aapt resource value: 0x7f0a0015
			public const int mr_user_route_category_name = 2131361813;

			// aapt resource value: 0x7f0a006f
			public const int mtrl_chip_close_icon_content_description = 2131361903;

			// aapt resource value: 0x7f0a0081
			public const int ok = 2131361921;

			// aapt resource value: 0x7f0a0067
			public const int orb_search_action = 2131361895;

			// aapt resource value: 0x7f0a008a
			public const int original = 2131361930;

			// aapt resource value: 0x7f0a0084
			public const int outline = 2131361924;

			// aapt resource value: 0x7f0a0070
			public const int password_toggle_content_description = 2131361904;

			// aapt resource value: 0x7f0a0071
			public const int path_password_eye = 2131361905;

			// aapt resource value: 0x7f0a0072
			public const int path_password_eye_mask_strike_through = 2131361906;

			// aapt resource value: 0x7f0a0073
			public const int path_password_eye_mask_visible = 2131361907;

			// aapt resource value: 0x7f0a0074
			public const int path_password_strike_through = 2131361908;

			// aapt resource value: 0x7f0a0077
			public const int popup_message = 2131361911;

			// aapt resource value: 0x7f0a008f
			public const int q = 2131361935;

			// aapt resource value: 0x7f0a008e
			public const int quarter = 2131361934;

			// aapt resource value: 0x7f0a007f
			public const int reset = 2131361919;

			// aapt resource value: 0x7f0a0080
			public const int save = 2131361920;

			// aapt resource value: 0x7f0a0083
			public const int saving = 2131361923;

			// aapt resource value: 0x7f0a0034
			public const int search_menu_title = 2131361844;

			// aapt resource value: 0x7f0a009b
			public const int sfcalendar_inlineviewalldaytext = 2131361947;

			// aapt resource value: 0x7f0a009a
			public const int sfcalendar_inlineviewnoappointmenttext = 2131361946;

			// aapt resource value: 0x7f0a0095
			public const int sfchart_close_label = 2131361941;

			// aapt resource value: 0x7f0a0098
			public const int sfchart_decrease_label = 2131361944;

			// aapt resource value: 0x7f0a0092
			public const int sfchart_high_label = 2131361938;

			// aapt resource value: 0x7f0a0097
			public const int sfchart_increase_label = 2131361943;

			// aapt resource value: 0x7f0a0093
			public const int sfchart_low_label = 2131361939;

			// aapt resource value: 0x7f0a0094
			public const int sfchart_open_label = 2131361940;

			// aapt resource value: 0x7f0a0096
			public const int sfchart_others_label = 2131361942;

			// aapt resource value: 0x7f0a0099
			public const int sfchart_total_label = 2131361945;

			// aapt resource value: 0x7f0a007a
			public const int sfnumericupdown_decrement_button_accessibility_label = 2131361914;

			// aapt resource value: 0x7f0a007b
			public const int sfnumericupdown_increment_button_accessibility_label = 2131361915;

			// aapt resource value: 0x7f0a008b
			public const int square = 2131361931;

			// aapt resource value: 0x7f0a0075
			public const int status_bar_notification_info_overflow = 2131361909;

			// aapt resource value: 0x7f0a0076
			public const int title = 2131361910;

			// aapt resource value: 0x7f0a0091
			public const int w = 2131361937;

			// aapt resource value: 0x7f0a0090
			public const int week = 2131361936;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String() {
			}
		}
	}
}
#pragma warning restore 1591
