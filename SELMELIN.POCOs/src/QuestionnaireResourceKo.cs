/*
 * Configures the Knockout client object for questionnaire resources. The audit dates are read-only
 * and formatted as day/month/year, and the file bytes are left out of the client mapping. A script
 * attached through Extends adds accordion state, an editable list of usage links, a resource type
 * derived from the extension and the validation results. The usage rows it creates carry the same
 * field names as QuestionnaireResourceUsage, including the client-only is_deleted flag.
 */
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs {
    public class QuestionnaireResourceKo : KoObject<QuestionnaireResource>{
	
	    public QuestionnaireResourceKo() {
		    ObjectName = "QuestionnaireResource";

            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            // With file_data ignored, the client object works with the file's name, extension and
            // metadata rather than its bytes.
            Map(f => f.file_data).Ignore();

            // Script appended to the generated Knockout object. usageSelect is a two-way binding
            // over Usages: reading lists ids of rows not marked deleted; writing adds rows for
            // newly picked ids and marks dropped ids as deleted. Dropped rows with record_id 0
            // were never saved, so they are removed outright, while saved rows stay flagged for
            // deletion. For example, picking usages 3 and 5 over existing 5 and 7 adds a new row
            // for 3 and flags 7. An empty or null selection flags every row. An image (jpeg, jpg,
            // png) gets resource_type 1, any other file keeps 0. Note that file_extension must not
            // be null, since toLowerCase is called on it.
            var script = @"
                        self.toggleExpand = function () {
			                self.accordionNodeExpanded(false);
		                };

                        self.accordionNodeExpanded = ko.observable(false);

                        if(!Data.Usages) {
                            self.Usages = ko.observableArray([]).extend({deferred:true});
                            self.hasUsages = ko.observable(false);
                        }
                        else {
                            self.Usages = ko.observableArray(Data.Usages).extend({deferred:true});
                            self.hasUsages = ko.observable(true);
                        }

                        self.usageSelect = ko.pureComputed({
                            read: function () {
				                return self.Usages().reduce(function (p, n) {
                                    if (!n.is_deleted()) {
                                        p.push(n.usage_id());
                                    }
                                    return p;
                                }, []);
			                },
			                write: function (value) {
				                var existingUsages = self.Usages().filter(function (t) { return !t.is_deleted(); }).map(function (t) {
					                return t.usage_id();
				                });

				                //	if any selection exists
				                if (value && value.length) {
					                value.forEach(function (v) {
						                //	if a value from new values is not included in existing selections push it
						                if (existingUsages.indexOf(v) < 0) {
							                var restored = self.Usages().filter(function (ft) { return ft.usage_id() == v; });
							                restored.forEach(function (ft) { ft.is_deleted(false); });
							                if (!restored.length)
							                self.Usages.push({
								                record_id : ko.observable(0),
                                                usage_id : ko.observable(v),
                                                resource_id : ko.observable(self.resource_id()),
                                                questionnaire_id : ko.observable(0),
                                                create_date : ko.observable(new Date()),
                                                last_date : ko.observable(new Date()),
                                                create_user : ko.observable(0),
                                                last_user : ko.observable(0),
                                                company_id : ko.observable(self.company_id()),
                                                is_deleted : ko.observable(false)
							                });
							                existingUsages.push(v);
						                }
					                });

					                if (existingUsages && existingUsages.length) {
						                existingUsages.slice().forEach(function (et) {
							                if (value.indexOf(et) < 0) {
								                self.Usages().filter(function (ft) { return ft.usage_id() == et }).forEach(function (ft) { ft.is_deleted(true); });
                                                self.Usages.remove(function(usag) { return usag.is_deleted() && usag.record_id() == 0; });
								                for (var i = existingUsages.length - 1; i >= 0; i--)
									                if (existingUsages[i] === et)
										                existingUsages.splice(i, 1);
							                }
						                });
					                }
				                } else {
					                //	no type selected,mark as deleted for all selections
					                self.Usages().forEach(function (ft) { ft.is_deleted(true); });
                                    self.Usages.remove(function(usag) { return usag.is_deleted() && usag.record_id() == 0; });
				                }
			                },
			                owner: this
                        });

                        self.uploaded = ko.observable(true);

                        self.resource_type = ko.observable(0);

                        switch(Data.file_extension.toLowerCase()){
                            case 'jpeg':
                            case 'jpg':
                            case 'png':
                                self.resource_type(1);
                                break;

                            default:
                                self.resource_type(0);
                                break;
                        }

                        self.ValidationResults = ko.observableArray(Data.ValidationResults).extend({ deferred: true });
                       ";

            // Usages and ValidationResults are deferred observable arrays, so subscribers are
            // notified once per batch of changes rather than on every push or flag change.
            // hasUsages is true only when the incoming data had a Usages value. Reselecting an id
            // whose row is still present but flagged as deleted clears the flag instead of adding
            // a second row. For example, dropping usage 5 from a saved row and then picking it
            // again leaves one row for 5 with is_deleted false.
            Extends = script;

            // The script reads self.resource_id() and self.company_id() when it creates a usage
            // row, so those observables must exist before usageSelect is written. New rows get
            // record_id 0, which is what lets a dropped, unsaved row be removed outright.
            // resource_type is set once when the object is built, so a later change to
            // file_extension does not update it. uploaded starts true, and toggleExpand only ever
            // sets accordionNodeExpanded back to false.
            AutoMap();
	    }	
    }
}
