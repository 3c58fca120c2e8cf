/*
 * Turns an XHTML document into an AppState that holds a base URL, a title, a status read from the
 * spans of the "status" div, and a state read from the "state" div. The content of the state div
 * picks the kind of state. A list gives a ResourceState with top-level links, navigation links and
 * one Resource per list item. Failing that, any form gives a FormResourceState, and otherwise the
 * result is a ResourceState holding only links. Element lookups go through XPathParser, while this
 * class reads attributes and text and builds the objects. Every method is static and no state is
 * shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    public class XHTMLAppStateParser
    {

        #region Public Methods

        /// <summary>
        /// XDocument.Parse requires well-formed XML, so HTML that is not valid XHTML throws here
        /// instead of giving a partial AppState.
        /// </summary>
        public static AppState ToAppState(string text)
        {
            return XHTMLAppStateParser.ToAppState(XDocument.Parse(text));
        }

        /// <summary>
        /// BaseUrl and Title are always assigned whatever XPathParser returns. Status and State are
        /// assigned only when their divs are found and otherwise keep the AppState defaults.
        /// </summary>
        public static AppState ToAppState(XDocument doc)
        {
            AppState parsedState = new AppState();

            XElement statusDiv = XPathParser.GetDivWithClass(doc, "status");

            // The base URL is read once and passed down, so every link href and form action built
            // below gets the same prefix.
            string baseUrl = XPathParser.GetBaseUrl(doc);

            string title = XPathParser.GetTitle(doc);

            parsedState.BaseUrl = baseUrl;
            if (statusDiv != null)
            {
                // GetStatus may return null when the status div has no spans, so Status can still
                // be null even though the div exists.
                parsedState.Status = GetStatus(statusDiv);
            }
            parsedState.Title = title;

            XElement stateDivElement = XPathParser.GetDivWithClass(doc, "state");
            if (stateDivElement != null)
            {
                parsedState.State = GetResourceState(stateDivElement, baseUrl);
            }
            return parsedState;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The checks run in a fixed order: first a list, then forms, then the fallback. A state
        /// div that holds both a list and a form therefore becomes a plain ResourceState, and its
        /// forms are not parsed.
        /// </summary>
        private static State GetResourceState(XElement stateDivElement, string baseUrl)
        {
            XElement listElement = XPathParser.GetList(stateDivElement);
            if (listElement != null)
            {

                ResourceState rss = new ResourceState();
                AddLinks(rss, stateDivElement, baseUrl);
                AddNavigationLinks(rss, stateDivElement, baseUrl);
                AddResources(rss, stateDivElement, baseUrl);

                return rss;
            }

            IEnumerable<XElement> forms = XPathParser.GetFormsInElement(stateDivElement);
            // The null check covers XPathParser returning null. Any() then requires at least one
            // form element before the form path is taken.
            if ((forms != null && forms.Any()))
            {

                FormResourceState rss = new FormResourceState();
                // GetFormsInResourceState queries the forms again from the same div rather than
                // reusing the sequence above.
                rss.SetFormCollection(GetFormsInResourceState(stateDivElement, baseUrl));

                return rss;
            }

            // This is the fallback when there is neither a list nor a form: it holds links and
            // navigation links but no resources.
            ResourceState rssr = new ResourceState();
            AddLinks(rssr, stateDivElement, baseUrl);
            AddNavigationLinks(rssr, stateDivElement, baseUrl);
            return rssr;
        }

        /// <summary>
        /// Builds one Form per form element and adds it even when every field was filtered out.
        /// Fields placed directly in the form and fields inside fieldsets are collected separately.
        /// </summary>
        private static FormCollection GetFormsInResourceState(XElement element, string baseUrl)
        {
            IEnumerable<XElement> formElements = XPathParser.GetFormsInElement(element);

            FormCollection formCollection = new FormCollection();

            foreach (XElement formType in formElements)
            {
                IEnumerable<XElement> fieldList = XPathParser.GetFormFields(formType);

                // The name comes from the name attribute, otherwise from the id attribute,
                // otherwise it stays null. An empty name attribute still wins over id, because
                // only a missing name triggers the fallback.
                string name = null;
                if (formType.Attribute("name") != null)
                {
                    name = formType.Attribute("name").Value;
                }
                if (name == null && formType.Attribute("id") != null)
                {
                    name = formType.Attribute("id").Value;
                }

                string action = null;
                if (formType.Attribute("action") != null)
                {
                    action = formType.Attribute("action").Value;
                }

                string method = null;
                if (formType.Attribute("method") != null)
                {
                    method = formType.Attribute("method").Value;
                }

                // enctype defaults to an empty string, while name, action and method default to
                // null when their attributes are absent.
                string enctype = "";
                if (formType.Attribute("enctype") != null)
                {
                    enctype = formType.Attribute("enctype").Value;
                }
                // The action is joined to the base by plain concatenation. For example, base
                // "/app/" with action "login" gives "/app/login". A missing or empty action makes
                // the form submit to the base URL itself. No separator is added or removed, so the
                // base and the action must fit together as written.
                if (String.IsNullOrEmpty(action))
                {
                    action = baseUrl;
                }
                else
                {
                    action = baseUrl + action;
                }

                Form form = new Form(name, action, method, enctype);

                if (formType.Attribute("class") != null)
                {
                    // The form's class attribute becomes its TypeName.
                    form.TypeName = formType.Attribute("class").Value;
                }

                foreach (XElement fieldElement in fieldList)
                {
                    // GetFormField already returns null for inputs typed submit or button. The
                    // FieldType test also drops any returned field whose type is SUBMIT or BUTTON.
                    FormField formField = GetFormField(fieldElement);
                    if (formField != null && formField.FieldType != FormFieldType.SUBMIT &&
                        formField.FieldType != FormFieldType.BUTTON)
                    {
                        form.AddFormField(formField);
                    }
                }

                IEnumerable<XElement> fieldSets = XPathParser.GetFieldSets(formType);
                if (fieldSets != null && fieldSets.Any())
                {
                    // Each fieldset is labelled by its class attribute, which may be null. Its
                    // fields go through the same filter as the form's direct fields.
                    foreach (XElement feldSetElement in fieldSets)
                    {

                        string fieldSetClass = null;
                        if (feldSetElement.Attribute("class") != null)
                        {
                            fieldSetClass = feldSetElement.Attribute("class").Value;
                        }

                        FieldSet fieldSet = new FieldSet(fieldSetClass);

                        IEnumerable<XElement> fieldSetFields = XPathParser.GetFieldSetFormFields(feldSetElement);
                        foreach (XElement fieldSetElement in fieldSetFields)
                        {
                            FormField formField = GetFormField(fieldSetElement);
                            if (formField != null && formField.FieldType != FormFieldType.SUBMIT &&
                                formField.FieldType != FormFieldType.BUTTON)
                            {
                                fieldSet.AddFormField(formField);
                            }
                        }

                        // A fieldset that is empty after filtering is not attached, so a form
                        // never carries an empty group.
                        if (fieldSet.GetFormFields().Count > 0)
                        {
                            form.AddFieldSet(fieldSet);
                        }
                    }
                }

                formCollection.AddForm(form);
            }

            return formCollection;
        }

        /// <summary>
        /// Maps an input or select element to a FormField subtype. It returns null for any other
        /// element name, for inputs with no type or a type of submit or button, and for elements
        /// without a name attribute. Callers skip those null results.
        /// </summary>
        private static FormField GetFormField(XElement elt)
        {
            if (elt.Name.LocalName.Equals("input", StringComparison.OrdinalIgnoreCase))
            {
                string type = null;
                if (elt.Attribute("type") != null)
                {
                    type = elt.Attribute("type").Value;
                }
                // An input with no type attribute is dropped entirely rather than being treated as
                // text.
                if (type == null || type.Equals("submit") || type.Equals("button"))
                {
                    return null;
                }

                string value = null;
                if (elt.Attribute("value") != null)
                {
                    value = elt.Attribute("value").Value;
                }

                string name = null;
                if (elt.Attribute("name") != null)
                {
                    name = elt.Attribute("name").Value;
                }
                if (name == null)
                {
                    return null;
                }

                // For a checkbox, Checked becomes true whenever the checked attribute is present,
                // whatever its value; checked="false" still counts as checked. Value is the raw
                // value attribute and may be null.
                if (type.Equals("checkbox", StringComparison.OrdinalIgnoreCase))
                {
                    CheckboxFormField checkboxFormField = new CheckboxFormField(name);

                    string checked_bool = null;
                    if (elt.Attribute("checked") != null)
                    {
                        checked_bool = elt.Attribute("checked").Value;
                    }
                    if (checked_bool != null)
                    {
                        checkboxFormField.Checked = true;
                    }
                    checkboxFormField.Value = value;

                    if (elt.Attribute("class") != null)
                    {
                        checkboxFormField.ClassName = elt.Attribute("class").Value;
                    }

                    return checkboxFormField;
                }
                else if (type.Equals("radio", StringComparison.OrdinalIgnoreCase))
                {
                    // Radio buttons follow the same rule as checkboxes: the checked attribute only
                    // has to be present.
                    RadioFormField radioFormField = new RadioFormField(name);
                    if (elt.Attribute("checked") != null)
                    {
                        radioFormField.Checked = true;
                    }
                    radioFormField.Value = value;

                    if (elt.Attribute("class") != null)
                    {
                        radioFormField.ClassName = elt.Attribute("class").Value;
                    }

                    return radioFormField;
                }

                // Every other named input type becomes an InputFormField carrying its value
                // attribute, which may be null.
                InputFormField inputFormField = new InputFormField(name);
                inputFormField.Value = value;

                if (elt.Attribute("class") != null)
                {
                    inputFormField.ClassName = elt.Attribute("class").Value;
                }

                // Types not matched here, such as password, keep whatever FieldType
                // InputFormField starts with.
                if (type.Equals("text", StringComparison.OrdinalIgnoreCase))
                {
                    inputFormField.FieldType = FormFieldType.TEXT;
                }
                else if (type.Equals("hidden", StringComparison.OrdinalIgnoreCase))
                {
                    inputFormField.FieldType = FormFieldType.HIDDEN;
                }
                else if (type.Equals("file", StringComparison.OrdinalIgnoreCase))
                {
                    inputFormField.FieldType = FormFieldType.FILE;
                }

                return inputFormField;
            }
            else if (elt.Name.LocalName.Equals("select", StringComparison.OrdinalIgnoreCase))
            {
                string name = null;
                if (elt.Attribute("name") != null)
                {
                    name = elt.Attribute("name").Value;
                }
                if (name == null)
                {
                    return null;
                }

                // A select element also needs a name attribute, or it is skipped just like an
                // unnamed input.
                SelectFormField selectFormField = new SelectFormField(name);

                if (elt.Attribute("class") != null)
                {
                    selectFormField.ClassName = elt.Attribute("class").Value;
                }

                string multiple = null;
                if (elt.Attribute("multiple") != null)
                {
                    multiple = elt.Attribute("multiple").Value;
                }
                // Multiple is true whenever the multiple attribute is present, for example
                // multiple="multiple".
                selectFormField.Multiple = (multiple != null);

                // Each direct child element becomes an Option whatever its tag, and grandchildren
                // are not visited. An optgroup therefore yields one Option instead of the options
                // inside it.
                IEnumerable<XElement> optionsList = elt.Elements();
                foreach (var option in optionsList)
                {
                    string value = null;
                    if (option.Attribute("value") != null)
                    {
                        value = option.Attribute("value").Value;
                    }

                    string selected = null;
                    if (option.Attribute("selected") != null)
                    {
                        selected = option.Attribute("selected").Value;
                    }
                    // An option's value comes only from its value attribute; its text content is
                    // not used when that attribute is missing. It is selected when the selected
                    // attribute is present with any value.
                    Option opObj = new Option(value, selected != null);

                    selectFormField.AddOption(opObj);
                }

                return selectFormField;
            }

            // Any element other than input or select, for example a textarea, produces no field.
            return null;
        }

        /// <summary>
        /// Creates one Resource for each list item. The item's class becomes the TypeName, its
        /// title becomes the InstanceName, and each span becomes a property named by the span's
        /// class.
        /// </summary>
        private static void AddResources(ResourceState state, XElement stateDivElement, string baseUrl)
        {
            IEnumerable<XElement> list = XPathParser.GetListItems(stateDivElement);
            foreach (XElement listItemElement in list)
            {
                Resource resource = new Resource();
                // The item's links are sorted into slots before the other attributes are read.
                // Links and properties are independent of each other.
                AddLinksToResource(resource, listItemElement, baseUrl);

                string class_attr = null;
                if (listItemElement.Attribute("class") != null)
                {
                    class_attr = listItemElement.Attribute("class").Value;
                }

                string name_attr = null;
                if (listItemElement.Attribute("title") != null)
                {
                    name_attr = listItemElement.Attribute("title").Value;
                }

                resource.TypeName = class_attr;

                resource.InstanceName = name_attr;

                IEnumerable<XElement> spans = XPathParser.GetSpans(listItemElement);

                foreach (XElement span in spans)
                {

                    string name = null;
                    if (span.Attribute("class") != null)
                    {
                        name = span.Attribute("class").Value;
                    }
                    // XElement.Value concatenates the text of all descendants, so markup nested in
                    // a span is flattened. A span without a class is stored under a null name.
                    string value = span.Value;

                    resource.AddProperty(name, value);
                }
                // Resources are appended in the order the list items are enumerated.
                state.AddResource(resource);
            }
        }

        /// <summary>
        /// Routes each link in a list item by its rel value. The rel values action, self, parent
        /// and data fill their matching slots, and a later link with the same rel replaces an
        /// earlier one. Any other link is kept only if it has a class attribute, so a link with
        /// another rel or no rel and no class is dropped.
        /// </summary>
        private static void AddLinksToResource(Resource resource, XElement resourceElem, string baseUrl)
        {
            IEnumerable<XElement> links = XPathParser.GetLinks(resourceElem);

            Link link;
            foreach (XElement node in links)
            {
                link = new Link();
                if (node.Attribute("href") != null)
                {
                    // A link without an href keeps its default Href. When an href exists, it is
                    // prefixed by concatenation, as with form actions.
                    link.Href = baseUrl + node.Attribute("href").Value;
                }

                if (node.Attribute("class") != null)
                {
                    link.ClassName = node.Attribute("class").Value;
                }

                if (node.Attribute("rel") != null)
                {
                    link.Relation = node.Attribute("rel").Value;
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
        /// Top-level links differ from resource links. Only action and self go into their slots,
        /// and the last one of each wins. Every other link is kept whether or not it has a class or
        /// a rel.
        /// </summary>
        private static void AddLinks(ResourceState state, XElement stateDivElement, string baseUrl)
        {
            IEnumerable<XElement> links = XPathParser.GetTopLevelLinks(stateDivElement);

            Link link;
            foreach (XElement linkNode in links)
            {
                link = new Link();
                if (linkNode.Attribute("rel") != null)
                {
                    link.Relation = linkNode.Attribute("rel").Value;
                }

                if (linkNode.Attribute("href") != null)
                {
                    link.Href = baseUrl + linkNode.Attribute("href").Value;
                }

                if (linkNode.Attribute("class") != null)
                {
                    link.ClassName = linkNode.Attribute("class").Value;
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
        /// Looks up one link each for next, previous, first and last. The ones found are added in
        /// that fixed order, whatever their order in the document.
        /// </summary>
        private static void AddNavigationLinks(ResourceState state, XElement stateDivElement, string baseUrl)
        {
            XElement nextLink = XPathParser.GetLinkWithRelation(stateDivElement, "next");

            XElement previousLink = XPathParser.GetLinkWithRelation(stateDivElement, "previous");

            XElement firstLink = XPathParser.GetLinkWithRelation(stateDivElement, "first");

            XElement lastLink = XPathParser.GetLinkWithRelation(stateDivElement, "last");
            if (nextLink != null)
            {
                state.AddNavigationLink(createLink(nextLink, baseUrl));
            }
            if (previousLink != null)
            {
                state.AddNavigationLink(createLink(previousLink, baseUrl));
            }
            if (firstLink != null)
            {
                state.AddNavigationLink(createLink(firstLink, baseUrl));
            }
            if (lastLink != null)
            {
                state.AddNavigationLink(createLink(lastLink, baseUrl));
            }
        }

        /// <summary>
        /// Copies href, rel and class in the same way as the other link builders, but sends the
        /// link to no slot; the caller decides where it goes.
        /// </summary>
        private static Link createLink(XElement node, string baseUrl)
        {
            Link link = new Link();

            if (node.Attribute("href") != null)
            {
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
        /// Status is created only when the div holds at least one span. With no spans, the method
        /// returns null and the caller stores that null.
        /// </summary>
        private static AppStateStatus GetStatus(XElement node)
        {
            AppStateStatus status = null;

            IEnumerable<XElement> list = XPathParser.GetSpans(node);

            if (list != null && list.Any())
            {
                status = new AppStateStatus();
            }

            foreach (XElement element in list)
            {
                string class_attr = null;
                if (element.Attribute("class") != null)
                {
                    class_attr = element.Attribute("class").Value;
                }

                string value = element.Value;

                if (class_attr != null)
                {
                    // The class names msg and code are matched case-sensitively, and spans with
                    // other classes are ignored. If a class repeats, the last span with it wins.
                    if (class_attr.Equals("msg"))
                    {
                        status.Message = value;
                    }
                    else if (class_attr.Equals("code"))
                    {
                        try
                        {
                            // The text "200" gives Code 200. Text such as "2x", or a number
                            // outside the int range, makes Convert.ToInt32 throw. The empty catch
                            // below then leaves Code at its previous value.
                            status.Code = Convert.ToInt32(value);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return status;
        }
        #endregion
    }
}
