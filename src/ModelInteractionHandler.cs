/*
 * Ties a shape target to a document model, so that elements are mapped and owned through the
 * model's sheet.
 */
using InteractionHandler = ShapeTarget;

internal abstract class ModelInteractionHandler : InteractionHandler
{
	private DocumentModel model;

	internal ModelInteractionHandler(ViewHost view, DocumentModel model)
		: base(view)
	{
		this.model = model;
	}

	internal DocumentModel Model
	{
		get
		{
			return this.model;
		}
	}

	internal SheetModel Sheet
	{
		get
		{
			return this.Model.GetSheet();
		}
	}

	internal override PointerInput TranslateElement(PointerInput element)
	{
		// The element is mapped by the model first and then resolved by the sheet.
		return this.Sheet.Resolve(this.Model.MapElement(element));
	}

	internal override bool OwnsElement(PointerInput element)
	{
		return this.Sheet.Contains(element);
	}

	internal ElementInfo GetElementInfo(UiJob job)
	{
		return this.Model.GetElementInfo(job);
	}
}
