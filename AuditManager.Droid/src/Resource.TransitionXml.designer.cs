#pragma warning disable 1591

namespace AuditManager.Droid {
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        public partial class Transition {
            
            public const int lb_browse_enter_transition = 2131099648;
            
            public const int lb_browse_entrance_transition = 2131099649;
            
            public const int lb_browse_headers_in = 2131099650;
            
            public const int lb_browse_headers_out = 2131099651;
            
            public const int lb_browse_return_transition = 2131099652;
            
            public const int lb_details_enter_transition = 2131099653;
            
            public const int lb_details_return_transition = 2131099654;
            
            public const int lb_enter_transition = 2131099655;
            
            public const int lb_guidedstep_activity_enter = 2131099656;
            
            public const int lb_guidedstep_activity_enter_bottom = 2131099657;
            
            public const int lb_return_transition = 2131099658;
            
            public const int lb_shared_element_enter_transition = 2131099659;
            
            public const int lb_shared_element_return_transition = 2131099660;
            
            public const int lb_title_in = 2131099661;
            
            public const int lb_title_out = 2131099662;
            
            public const int lb_vertical_grid_enter_transition = 2131099663;
            
            public const int lb_vertical_grid_entrance_transition = 2131099664;
            
            public const int lb_vertical_grid_return_transition = 2131099665;
            
            static Transition() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Transition() {
            }
        }
        
        public partial class Xml {
            
            public const int file_paths = 2131230720;
            
            public const int network_security_config = 2131230721;
            
            public const int xamarin_essentials_fileprovider_file_paths = 2131230722;
            
            static Xml() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
