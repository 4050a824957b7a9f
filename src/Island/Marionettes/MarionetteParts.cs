/*
 * Base for marionette components: it keeps the owning marionette and exposes it through the
 * IMarionetteAccessor view, MA.
 */
using UnityEngine;

namespace Belretec.Island.Marionettes {
  public class MarionetteParts {

    public MarionetteParts(Marionette marionette){
      this.Marionette = marionette;
    }

    protected Marionette Marionette { get; private set; }

    protected IMarionetteAccessor MA { get { return this.Marionette; } }

  }
}
