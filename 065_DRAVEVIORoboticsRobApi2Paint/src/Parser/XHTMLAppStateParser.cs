/*
 * Turns an XHTML response into an AppState: the document's base href and title are copied, a
 * status div becomes an AppStateStatus, and a state div becomes one of three state shapes.
 * ToAppState(XDocument) drives the work. GetResourceState picks the shape, and the Add* helpers
 * and GetFormsInResourceState fill it, each prefixing hrefs with the same base URL string.
 * GetFormField converts single input and select elements and returns null for elements that should
 * not become fields. All members are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DRAVEVIO.Robotics.RobApi2.Paint.Parser.Forms;
using System.Xml.Linq;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Parser
{
    /// <summary>
    /// Parser for AppState
    /// </summary>
    public class XHTMLAppStateParser
    {
        /// <summary>
        /// Parse the text into an AppState class
        /// </summary>
        public static AppState ToAppState(String text)
        {
            // XDocument.Parse throws an XmlException when the text is not well-formed XML, so HTML
            // that is not valid XHTML fails here.
            return ToAppState(XDocument.Parse(text));
        }

        /// <summary>
        /// Parse the XDocument into an AppState class
        /// </summary>
        public static AppState ToAppState(XDocument doc)
        {
            AppState appState = new AppState();
            XElement statusNode = XPathParser.GetDivWithClass(doc, "status");
            // The base URL is read once and handed to every helper. When there is no base element
            // it is null, and concatenating null with an href yields the href unchanged.
            String baseUrl      = XPathParser.GetBaseUrl(doc);
            String title        = XPathParser.GetTitle(doc);

            appState.BaseUrl = baseUrl;

            // Status keeps its default when there is no status div, and GetStatus can itself
            // return null when that div has no span children.
            if (statusNode != null)
            {
                appState.Status = GetStatus(statusNode);
            }
            appState.Title = title;

            XElement stateNode = XPathParser.GetDivWithClass(doc, "state");
            // Without a state div the State property is left unset.
            if (stateNode != null)
            {
                appState.State = GetResourceState(stateNode, baseUrl);
            }
           

            return appState;
        }

        /// <summary>
        /// Get a state object from a DOM element of the HTML of a state.
        /// This method checks for a list node below the element, and uses
        /// it to list the resources... (The xpath should be a given, what level is he state element, but anyway...)
        /// </summary>
        private static State GetResourceState(XElement stateDivElement, String baseUrl)
        {
            // The checks run in a fixed order. A list makes this a resource list even if forms are
            // also present, and forms count only when there is no list. Anything else falls back
            // to a plain ResourceState.
            if (XPathParser.GetList(stateDivElement) != null)
            {
                // This is some kind of resource list state e.g. the 'tasklist', 'taskstates
                // or 'tasksymrefs'.
                ResourceState resourceState = new ResourceState();

                // State links come only from anchors placed directly under the state div; anchors
                // inside list items go to their resources instead.
                AddLinks(resourceState, stateDivElement, baseUrl);
                AddNavigationLinks(resourceState, stateDivElement, baseUrl);
                AddResources(resourceState, stateDivElement, baseUrl);

                return resourceState;
            }
            else if(XPathParser.GetFormsInElement(stateDivElement) != null && (XPathParser.GetFormsInElement(stateDivElement).Any()))
            {
                // This is a "form state"
                FormResourceState formResourceState = new FormResourceState();
                // Every form under the state div is converted, so several forms end up in one
                // FormCollection.
                formResourceState.SetFormCollection(GetFormsInResourceState(stateDivElement, baseUrl));
                return formResourceState;
            }
            else
            {
                // This is a "other" state (not having a list of resources, but (typically) input or select
                // elements as well as links...
                ResourceState resourceState = new ResourceState();

                // No resources are read here; only the div's own links and any navigation links
                // are kept.
                AddLinks(resourceState, stateDivElement, baseUrl);
                AddNavigationLinks(resourceState, stateDivElement, baseUrl);

                return resourceState;
            }
        }


        /// <summary>
        /// Builds one Form per form element by reading its attributes, then its fields, then its
        /// fieldsets, and adds each Form to the collection in document order.
        /// </summary>
        private static FormCollection GetFormsInResourceState(XElement element, String baseUrl)
        {
            IEnumerable<XElement> forms = XPathParser.GetFormsInElement(element);

            FormCollection formCollection = new FormCollection();

            foreach (XElement form in forms)
            {
                IEnumerable<XElement> formFields = XPathParser.GetFormFields(form);

                // The form name comes from the name attribute and falls back to id; with neither
                // attribute it stays null.
                String name = null;
                if (form.Attribute("name") != null)
                {
                    name = form.Attribute("name").Value;
                }
                if (name == null && form.Attribute("id") != null)
                {
                    name = form.Attribute("id").Value;
                }

                String action = null;
                if (form.Attribute("action") != null)
                {
                    action = form.Attribute("action").Value;
                }

                String method = null;
                if (form.Attribute("method") != null)
                {
                    method = form.Attribute("method").Value;
                }

                // Unlike name, action and method, enctype defaults to an empty string rather than
                // null when the attribute is missing.
                String enctype = "";
                if (form.Attribute("enctype") != null)
                {
                    enctype = form.Attribute("enctype").Value;
                }

                if (String.IsNullOrEmpty(action))
                {
                    action = baseUrl;
                }else
                {
                    action = baseUrl + action;
                }

                Form f = new Form(name, action, method, enctype);
                if(form.Attribute("class") != null)
                {
                    // The whole class attribute string becomes the form's TypeName.
                    f.TypeName = form.Attribute("class").Value;
                }

                foreach (XElement el in formFields)
                {
                    FormField ff = GetFormField(el);

                    // GetFormField already returns null for submit, button, unnamed and
                    // unrecognised elements; this check also drops any field whose FieldType is
                    // SUBMIT or BUTTON.
                    if (ff != null && ff.FieldType != FormFieldType.SUBMIT && ff.FieldType != FormFieldType.BUTTON)
                    {
                        f.AddFormField(ff);
                    }
                }

                /* Are there Fieldsets too? */
                IEnumerable<XElement> fieldSets = XPathParser.GetFieldSets(form);
                if (fieldSets != null && (fieldSets.Any()))
                {
                    foreach (XElement fieldSet in fieldSets)
                    {
                        // A fieldset is named by its name attribute and falls back to its class
                        // attribute, so fieldsets without a name that share a class also share a
                        // name.
                        String fieldSetName = null;
                        if (fieldSet.Attribute("name") != null)
                        {
                            fieldSetName = fieldSet.Attribute("name").Value;
                        }
                        if (fieldSetName == null && fieldSet.Attribute("class") != null)
                        {
                            fieldSetName = fieldSet.Attribute("class").Value;
                        }

                        FieldSet fs = new FieldSet(fieldSetName);

                        IEnumerable<XElement> fieldSetFormFields = XPathParser.GetFieldSetFormFields(fieldSet);
                        foreach (XElement el in fieldSetFormFields)
                        {
                            FormField ff = GetFormField(el);

                            if (ff != null && ff.FieldType != FormFieldType.SUBMIT && ff.FieldType != FormFieldType.BUTTON)
                            {
                                fs.AddFormField(ff);
                            }
                        }
                        
                        // A fieldset is attached only when at least one of its fields survived the
                        // filtering above; an empty one is discarded.
                        if(fs.GetFormFields().Count > 0)
                        {
                            f.AddFieldSet(fs);
                        }
                        
                    }
                }
                


                formCollection.AddForm(f);
                
            }

            return formCollection;
        }

        /// <summary>
        /// Maps one input or select element to a FormField subclass. It returns null when the
        /// element should not become a field: an input without type or name, a submit or button
        /// input, a select without name, or any other tag.
        /// </summary>
        private static FormField GetFormField(XElement elt)
        {
            if (elt.Name.LocalName.Equals("input", StringComparison.OrdinalIgnoreCase))
            {
                String type = null;

                if (elt.Attribute("type") != null)
                {
                    type = elt.Attribute("type").Value;
                }
                // Skip the type "submit" and "button" - handled elsewhere
                if (type == null || type.Equals("submit") || type.Equals("button"))
                {
                    return null;
                }

                // The submit and button comparisons are case-sensitive, so type "Submit" continues
                // to the input branch below. The checkbox, radio, text, hidden and file checks
                // ignore case.
                String value = null;
                if (elt.Attribute("value") != null)
                {
                    value = elt.Attribute("value").Value;
                }

                String name = null;
                if (elt.Attribute("name") != null)
                {
                    name = elt.Attribute("name").Value;
                }
                // Unnamed inputs are dropped before any field object is built, since every field
                // is constructed with its name.
                if (name == null)
                {
                    return null;
                }

                if (type.Equals("checkbox", StringComparison.OrdinalIgnoreCase))
                {
                    CheckboxFormField c = new CheckboxFormField(name);

                    String isChecked = null;
                    if (elt.Attribute("checked") != null)
                    {
                        isChecked = elt.Attribute("checked").Value;
                    }

                    // Only the presence of the checked attribute counts: checked="checked" and
                    // checked="" both set Checked to true, and without the attribute Checked keeps
                    // its default.
                    if (isChecked != null)
                    {
                        c.Checked = true;
                    }

                    c.Value = value;

                    if (elt.Attribute("class") != null)
                    {
                        c.ClassName = elt.Attribute("class").Value;
                    }
                    return c;
                }
                else if (type.Equals("radio", StringComparison.OrdinalIgnoreCase))
                {
                    RadioFormField c = new RadioFormField(name);

                    String isChecked = null;
                    if (elt.Attribute("checked") != null)
                    {
                        isChecked = elt.Attribute("checked").Value;
                    }

                    // Radio buttons follow the same presence rule and keep their own value, so
                    // each button of a group becomes a separate field that shares the group name.
                    if (isChecked != null)
                    {
                        c.Checked = true;
                    }
                    c.Value = value;

                    if (elt.Attribute("class") != null)
                    {
                        c.ClassName = elt.Attribute("class").Value;
                    }

                    return c;
                }
                else
                {
                    InputFormField input = new InputFormField(name);
                    input.Value = value;

                    if (elt.Attribute("class") != null)
                    {
                        input.ClassName = elt.Attribute("class").Value;
                    }

                    // FieldType is set only for text, hidden and file. Any other type, such as
                    // password, keeps whatever type the InputFormField constructor gave it.
                    if (type.Equals("text", StringComparison.OrdinalIgnoreCase))
                    {
                        input.FieldType = FormFieldType.TEXT;
                    }
                    else if (type.Equals("hidden", StringComparison.OrdinalIgnoreCase))
                    {
                        input.FieldType = FormFieldType.HIDDEN;
                    }
                    else if (type.Equals("file", StringComparison.OrdinalIgnoreCase))
                    {
                        input.FieldType = FormFieldType.FILE;
                    }

                    return input;
                }
            }
            else if (elt.Name.LocalName.Equals("select", StringComparison.OrdinalIgnoreCase))
            {
                String name = null;
                if (elt.Attribute("name") != null)
                {
                    name = elt.Attribute("name").Value;
                }
                if (name == null)
                {
                    return null;
                }

                SelectFormField select = new SelectFormField(name);

                if (elt.Attribute("class") != null)
                {
                    select.ClassName = elt.Attribute("class").Value;
                }
                
                String multiple = null;
                if (elt.Attribute("multiple") != null)
                {
                    multiple = elt.Attribute("multiple").Value;
                }

                // As with checked, a multiple attribute with any value, even an empty one, makes
                // the select multi-valued.
                select.Multiple = multiple != null;
             
                // Every direct child becomes an Option regardless of its tag, so options nested
                // inside an optgroup are not reached. A child without a value attribute gets a
                // null value, and the selected attribute counts by presence.
                IEnumerable<XElement> options = elt.Elements();
                foreach (XElement opt in options)
                {
                    String value = null;
                    if (opt.Attribute("value") != null)
                    {
                        value = opt.Attribute("value").Value;
                    }

                    String selected = null;
                    if (opt.Attribute("selected") != null)
                    {
                        selected = opt.Attribute("selected").Value;
                    }

                    Option o = new Option(value, selected != null);
                    select.AddOption(o);
                }

                return select;
            }

            return null;
        }

        /// <summary>
        /// Builds one Resource per li element under the state div: links first, then the li's class
        /// as TypeName and its title as InstanceName, then one property per direct span child.
        /// </summary>
        private static void AddResources(ResourceState state, XElement stateDivElement, String baseUrl)
        {
            foreach (XElement elt in XPathParser.GetListItems(stateDivElement))
            {
                Resource resource = new Resource();
                AddLinksToResource(resource, elt, baseUrl);

                String className = null;
                if(elt.Attribute("class") != null)
                {
                    className = elt.Attribute("class").Value;
                }

                String instanceName = null;
                if (elt.Attribute("title") != null)
                {
                    instanceName = elt.Attribute("title").Value;
                }
                
                resource.TypeName = className;
                resource.InstanceName = instanceName;

                // add attributes of resources
                // some elements are of class, another for name etc
                foreach (XElement span in XPathParser.GetSpans(elt))
                {
                    String className1 = null;
                    if (span.Attribute("class") != null)
                    {
                        className1 = span.Attribute("class").Value;
                    }
                    String value = span.Value;

                    // The span's class is the property key and is null for a span without a class;
                    // the value is the span's full text content.
                    resource.AddProperty(className1, value);
                }

                state.AddResource(resource);
            }
        }


        /// <summary>
        /// Examines anchors at any depth inside the list item. The rel values action, self, parent
        /// and data fill dedicated slots, and a later anchor with the same rel replaces an earlier
        /// one. Any other anchor is kept only when it has a class.
        /// </summary>
        private static void AddLinksToResource(Resource resource, XElement resourceElem, String baseUrl)
        {
            foreach (XElement elt in XPathParser.GetLinks(resourceElem))
            {
                Link link = new Link();
                if (elt.Attribute("href") != null)
                {
                    // prefix the resource URL with the baseUrl, if there is any
                    link.Href = baseUrl + elt.Attribute("href").Value;
                }

                if (elt.Attribute("class") != null)
                {
                    link.ClassName = elt.Attribute("class").Value;
                }

                if (elt.Attribute("rel") != null)
                {
                    link.Relation = elt.Attribute("rel").Value;
                }

                if (link.Relation != null && link.Relation.Equals("action"))
                {
                    resource.Action = link;
                }
                else if (link.Relation != null && link.Relation.Equals("self"))
                {
                    resource.Self = link;
                }
                else if (link.Relation != null && link.Relation.Equals("parent"))
                {
                    resource.Parent = link;
                }
                else if (link.Relation != null && link.Relation.Equals("data"))
                {
                    resource.Data = link;
                }
                else if (link.ClassName != null)
                {
                    resource.AddLink(link);
                }
            }


        }

        /// <summary>
        /// Gets links direct under the div
        /// </summary>
        private static void AddLinks(ResourceState state, XElement stateDivElement, String baseUrl)
        {
            // Reads only anchors that are direct children of the state div. The rel values action
            // and self fill the state's own slots, and every other anchor, including next or
            // previous, goes to AddLink.
            foreach (XElement elt in XPathParser.GetTopLevelLinks(stateDivElement))
            {
                Link link = new Link();

                if (elt.Attribute("rel") != null)
                {
                    link.Relation = elt.Attribute("rel").Value;
                }

                if (elt.Attribute("href") != null)
                {
                    // prefix the resource URL with the baseUrl, if there is any
                    link.Href = baseUrl + elt.Attribute("href").Value;
                }

                if (elt.Attribute("class") != null)
                {
                    link.ClassName = elt.Attribute("class").Value;
                }

                if (link.Relation != null && link.Relation.Equals("action"))
                {
                    state.Action = link;
                }
                else if (link.Relation != null && link.Relation.Equals("self"))
                {
                    state.Self = link;
                }
                else
                {
                    state.AddLink(link);
                }
            }
        }

        /// <summary>
        /// The first anchor with each of the four relations is looked up separately, and each one
        /// found is stored as a navigation link. A state can hold up to four navigation links, and
        /// a relation with no anchor is simply not added.
        /// </summary>
        private static void AddNavigationLinks(ResourceState state, XElement stateDivElement, String baseUrl)
        {

            XElement nextNode = XPathParser.GetLinkWithRelation(stateDivElement, "next");
            XElement previousNode = XPathParser.GetLinkWithRelation(stateDivElement, "previous");
            XElement firstNode = XPathParser.GetLinkWithRelation(stateDivElement, "first");
            XElement lastNode = XPathParser.GetLinkWithRelation(stateDivElement, "last");

            if (nextNode != null)
            {
                state.AddNavigationLink(createLink(nextNode, baseUrl));
            }
            if (previousNode != null)
            {
                state.AddNavigationLink(createLink(previousNode, baseUrl));
            }
            if (firstNode != null)
            {
                state.AddNavigationLink(createLink(firstNode, baseUrl));
            }
            if (lastNode != null)
            {
                state.AddNavigationLink(createLink(lastNode, baseUrl));
            }
        }

        /// <summary>
        /// Copies href, rel and class from an anchor; a missing href leaves Href null rather than
        /// setting it to the bare base URL.
        /// </summary>
        private static Link createLink(XElement node, String baseUrl)
        {
            Link link = new Link();
            if (node.Attribute("href") != null)
            {
                // prefix the resource URL with the baseUrl, if there is any
                link.Href = baseUrl + node.Attribute("href").Value;
            }
            if (node.Attribute("rel") != null)
            {
                link.Relation = node.Attribute("rel").Value;
            }

            if (node.Attribute("class") != null)
            {
                link.ClassName = node.Attribute("class").Value;
            }

            return link;
        }

        /// <summary>
        /// Create a AppStateStatus from a node
        /// </summary>
        private static AppStateStatus GetStatus(XElement node)
        {
            // Status stays null unless the node has at least one direct span child, so ToAppState
            // gets null for a status div without spans.
            AppStateStatus status = null;
            // the spans contain the code and the message
            IEnumerable<XElement> spans = XPathParser.GetSpans(node);
            if (spans != null && (spans.Any()))
            {
                status = new AppStateStatus();
            }

            foreach (XElement var in spans)
            {
                String className = null;
                if (var.Attribute("class") != null)
                {
                    className = var.Attribute("class").Value;
                }
                String value = var.Value;

                if (className != null)
                {
                    // Spans are matched by exact, case-sensitive class: msg sets the message and
                    // code sets the number. Spans with any other class, or none, are ignored.
                    if (className.Equals("msg"))
                    {
                        status.Message = value;
                    }
                    else if (className.Equals("code"))
                    {
                        // Convert.ToInt32 throws on text such as "abc" or on a number beyond the
                        // Int32 range, and the catch then leaves Code unchanged; "42" gives 42.
                        try
                        {
                            status.Code = Convert.ToInt32(value);
                        }catch (Exception)
                        {
                            // The value does not contain a valid code, just ignore it
                        }
                    }
                }
            }

            return status;
        }
    }
}
